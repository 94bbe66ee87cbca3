/*
 * Builds WinForms DataGrid table styles that set which columns a bound table shows, with their
 * headers and widths, in one of four layouts. Generate is the public entry point. It removes any
 * style already registered under the given mapping name, then adds a newly built one from the
 * private builder that matches the layout. Each builder creates a DataGridTableStyle keyed to that
 * mapping name and adds column styles in display order, binding each column to a data column by
 * name. The two detail layouts put a narrow bool column before each of the four status columns;
 * the complex summary keeps the status columns without them; the simple summary shows only id,
 * area and name.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace MpDiff
{
    /// <summary>
    /// Selects the layout; Generate maps each value to exactly one private builder.
    /// </summary>
    public enum TableStyleType { AllDetails, AreaDetails, SimpleSummary, ComplexSummary };

    public class TableStyleGenerator
    {
        /// <summary>
        /// Grid whose TableStyles collection Generate replaces entries in; it is set only by the
        /// constructor.
        /// </summary>
        private DataGrid grid;

        /// <summary>
        /// The grid is stored as given with no null check, so a null grid throws at the first
        /// Generate call, when TableStyles is read.
        /// </summary>
        public TableStyleGenerator(DataGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// Replaces the grid's style for mappingName with a new one of the requested layout;
        /// calling it again with a different layout swaps the columns shown for that table.
        /// </summary>
        public void Generate(TableStyleType sType, string mappingName)
        {
            // A DataGrid applies a table style only to the table whose name equals the style's
            // MappingName, so without a name there is nothing to key the style to.
            if (mappingName == null) return;
            // The old style must be removed first, because the styles collection rejects a second
            // style with a mapping name it already holds.
            if (grid.TableStyles[mappingName] != null) grid.TableStyles.Remove(grid.TableStyles[mappingName]);
            // No default branch: a value outside the four cases leaves the name with no style,
            // since the old one was already removed.
            switch (sType)
            {
                case TableStyleType.AllDetails: grid.TableStyles.Add(GenerateAllDetails(mappingName)); break;
                case TableStyleType.AreaDetails: grid.TableStyles.Add(GenerateAreaDetails(mappingName)); break;
                case TableStyleType.ComplexSummary: grid.TableStyles.Add(GenerateComplexSummary(mappingName)); break;
                case TableStyleType.SimpleSummary: grid.TableStyles.Add(GenerateSimpleSummary(mappingName)); break;
            }
        }

        /// <summary>
        /// Eleven columns: id at 200 px, area at 100, name at the default width, then four pairs of
        /// lock and status columns (functional, informational, organizational, deployment).
        /// </summary>
        private DataGridTableStyle GenerateAllDetails(string mappingName)
        {
            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = mappingName;

            DataGridColumnStyle col1 = new DataGridTextBoxColumn();
            col1.MappingName = "id";
            col1.HeaderText = "ID";
            col1.Width = 200;           
            style.GridColumnStyles.Add(col1);

            DataGridColumnStyle col2 = new DataGridTextBoxColumn();
            col2.MappingName = "area";
            col2.HeaderText = "Area";
            col2.Width = 100;
            style.GridColumnStyles.Add(col2);

            DataGridColumnStyle col3 = new DataGridTextBoxColumn();
            col3.MappingName = "name";
            col3.HeaderText = "Name";
            style.GridColumnStyles.Add(col3);

            // The lock column has no header text and is 20 px wide, so it reads as a checkbox
            // attached to the status column that follows it.
            DataGridColumnStyle col4 = new DataGridBoolColumn();
            col4.MappingName = "funcLock";
            col4.Width = 20;
            style.GridColumnStyles.Add(col4);

            // Status columns set no width and so keep the column style's default.
            DataGridColumnStyle col5 = new DataGridDiffStatusColumn();
            col5.MappingName = "func";
            col5.HeaderText = "Functional";
            style.GridColumnStyles.Add(col5);

            DataGridColumnStyle col6 = new DataGridBoolColumn();
            col6.MappingName = "infoLock";
            col6.Width = 20;
            style.GridColumnStyles.Add(col6);

            DataGridColumnStyle col7 = new DataGridDiffStatusColumn();
            col7.MappingName = "info";
            col7.HeaderText = "Informational";
            style.GridColumnStyles.Add(col7);

            DataGridColumnStyle col8 = new DataGridBoolColumn();
            col8.MappingName = "orgLock";
            col8.Width = 20;
            style.GridColumnStyles.Add(col8);

            DataGridColumnStyle col9 = new DataGridDiffStatusColumn();
            col9.MappingName = "org";
            col9.HeaderText = "Organizational";
            style.GridColumnStyles.Add(col9);

            DataGridColumnStyle col10 = new DataGridBoolColumn();
            col10.MappingName = "depLock";
            col10.Width = 20;
            style.GridColumnStyles.Add(col10);

            DataGridColumnStyle col11 = new DataGridDiffStatusColumn();
            col11.MappingName = "dep";
            col11.HeaderText = "Deployment";
            style.GridColumnStyles.Add(col11);

            // The returned style is not yet attached; Generate adds it to the grid.
            return style;
        }

        /// <summary>
        /// Same as the all-details layout but without the area column, ten columns in all. The lock
        /// headers are set to empty explicitly here rather than left unset.
        /// </summary>
        private DataGridTableStyle GenerateAreaDetails(string mappingName)
        {
            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = mappingName;

            DataGridColumnStyle col1 = new DataGridTextBoxColumn();
            col1.MappingName = "id";
            col1.HeaderText = "ID";
            col1.Width = 200;
            style.GridColumnStyles.Add(col1);

            DataGridColumnStyle col2 = new DataGridTextBoxColumn();
            col2.MappingName = "name";
            col2.HeaderText = "Name";
            style.GridColumnStyles.Add(col2);

            // Lock and status columns alternate, so each checkbox sits directly left of the status
            // it belongs to.
            DataGridColumnStyle col3 = new DataGridBoolColumn();
            col3.MappingName = "funcLock";
            col3.HeaderText = "";
            col3.Width = 20;
            style.GridColumnStyles.Add(col3);

            DataGridColumnStyle col4 = new DataGridDiffStatusColumn();
            col4.MappingName = "func";
            col4.HeaderText = "Functional";
            style.GridColumnStyles.Add(col4);

            DataGridColumnStyle col5 = new DataGridBoolColumn();
            col5.MappingName = "infoLock";
            col5.HeaderText = "";
            col5.Width = 20;
            style.GridColumnStyles.Add(col5);

            DataGridColumnStyle col6 = new DataGridDiffStatusColumn();
            col6.MappingName = "info";
            col6.HeaderText = "Informational";
            style.GridColumnStyles.Add(col6);

            DataGridColumnStyle col7 = new DataGridBoolColumn();
            col7.MappingName = "orgLock";
            col7.HeaderText = "";
            col7.Width = 20;
            style.GridColumnStyles.Add(col7);

            DataGridColumnStyle col8 = new DataGridDiffStatusColumn();
            col8.MappingName = "org";
            col8.HeaderText = "Organizational";
            style.GridColumnStyles.Add(col8);

            DataGridColumnStyle col9 = new DataGridBoolColumn();
            col9.MappingName = "depLock";
            col9.HeaderText = "";
            col9.Width = 20;
            style.GridColumnStyles.Add(col9);

            DataGridColumnStyle col10 = new DataGridDiffStatusColumn();
            col10.MappingName = "dep";
            col10.HeaderText = "Deployment";
            style.GridColumnStyles.Add(col10);

            return style;
        }

        /// <summary>
        /// Seven columns with no widths set, so each one uses the default width. There are no lock
        /// columns, so the four statuses appear side by side after id, area and name.
        /// </summary>
        private DataGridTableStyle GenerateComplexSummary(string mappingName)
        {
            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = mappingName;

            DataGridColumnStyle col1 = new DataGridTextBoxColumn();
            col1.MappingName = "id";
            col1.HeaderText = "ID";
            style.GridColumnStyles.Add(col1);

            DataGridColumnStyle col2 = new DataGridTextBoxColumn();
            col2.MappingName = "area";
            col2.HeaderText = "Area";
            style.GridColumnStyles.Add(col2);

            DataGridColumnStyle col3 = new DataGridTextBoxColumn();
            col3.MappingName = "name";
            col3.HeaderText = "Name";
            style.GridColumnStyles.Add(col3);

            DataGridColumnStyle col4 = new DataGridDiffStatusColumn();
            col4.MappingName = "func";
            col4.HeaderText = "Functional";
            style.GridColumnStyles.Add(col4);

            DataGridColumnStyle col5 = new DataGridDiffStatusColumn();
            col5.MappingName = "info";
            col5.HeaderText = "Informational";
            style.GridColumnStyles.Add(col5);

            DataGridColumnStyle col6 = new DataGridDiffStatusColumn();
            col6.MappingName = "org";
            col6.HeaderText = "Organizational";
            style.GridColumnStyles.Add(col6);

            DataGridColumnStyle col7 = new DataGridDiffStatusColumn();
            col7.MappingName = "dep";
            col7.HeaderText = "Deployment";
            style.GridColumnStyles.Add(col7);

            return style;
        }

        /// <summary>
        /// Three text columns only. These variables are typed as DataGridTextBoxColumn rather than
        /// the base column style, but they are set up the same way.
        /// </summary>
        private DataGridTableStyle GenerateSimpleSummary(string mappingName)
        {
            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = mappingName;

            DataGridTextBoxColumn col1 = new DataGridTextBoxColumn();
            col1.MappingName = "id";
            col1.HeaderText = "ID";
            // Id is 240 px here, wider than the 200 px used in the detail layouts, because no
            // status columns compete for space.
            col1.Width = 240;
            style.GridColumnStyles.Add(col1);

            DataGridTextBoxColumn col2 = new DataGridTextBoxColumn();
            col2.MappingName = "area";
            col2.HeaderText = "Area";
            col2.Width = 100;
            style.GridColumnStyles.Add(col2);

            // Name sets no width, so it keeps the default width, as in every layout.
            DataGridTextBoxColumn col3 = new DataGridTextBoxColumn();
            col3.MappingName = "name";
            col3.HeaderText = "Name";
            style.GridColumnStyles.Add(col3);

            return style;
        }
    }
}
