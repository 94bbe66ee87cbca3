/*
 * Compares the shapes of a source and a target management pack, keyed by shape id. Populate pairs
 * shapes by id and marks those found on only one side as Added or Deleted in all four categories;
 * Diff must run afterwards. Diff checks each matched pair's name, image fields, MasterXml and
 * hotspot coordinates, and appends one line per difference to the relevant category description.
 */
using MpInfoModel;
		
namespace MpDiff.Core
{
	public class ShapeSet : DiffSet
	{
		public ShapeSet(string name, bool locMode) : base(name, locMode)
		{
		}

		/// <summary>
		/// Generate the DiffSet based on the 1st pass on the data.
		/// Looks for Modified, Added and Deleted shapes.
		/// </summary>
		public override void Populate(MpInfoModel.ManagementPack srcMp, MpInfoModel.ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;
			DiffItem di;

			// Source shapes become items with only Source set; target shapes then fill in Target
			// or become Added items.
			foreach (Shape srcShape in srcMp.Shapes)
			{

				di = new DiffItem();
				di.Identifier = srcShape.ShapeId;
				di.DisplayName = srcShape.Name;
				di.Source = srcShape;
				items.Add(di.Identifier, di);

			}

			DiffItem extdi;

			foreach (Shape tgtShape in tgtMp.Shapes)
			{
				if (items.ContainsKey(tgtShape.ShapeId)) 
				{
					extdi = (DiffItem)items[tgtShape.ShapeId];
					extdi.Target = tgtShape;
				}
				else
				{
					di = new DiffItem();
					di.Identifier = tgtShape.ShapeId;
					di.DisplayName = tgtShape.Name;
					di.Target = tgtShape;
					di.Informational.State = DiffState.Added;
					di.Functional.State = DiffState.Added;
					di.Organizational.State = DiffState.Added;
					di.Deployment.State = DiffState.Added;
					items.Add(di.Identifier, di);				
				}
			}

			bool bFound;
			// Items whose id has no shape in the target list can only come from the source and are
			// marked Deleted in every category.
			foreach (string shapeId in items.Keys) 
			{
				di = (DiffItem)items[shapeId];
				bFound = false;
				foreach(Shape tgtShape in tgtMp.Shapes)
				{
					if(tgtShape.ShapeId == shapeId)
					{
						bFound = true;
					}
				}
				if(bFound == false)
				{
					di.Informational.State = DiffState.Deleted;
					di.Functional.State = DiffState.Deleted;
					di.Organizational.State = DiffState.Deleted;
					di.Deployment.State = DiffState.Deleted;				
				}
			}
		}

		/// <summary>
		/// Diff each shape in this Set
		/// </summary>
		public override void Diff()
		{
			DiffItem di;
			Shape oldShape, newShape;
			foreach(string id in items.Keys)
			{
				di = (DiffItem)items[id];

				// Only the pairs Populate left unmarked, which hold both Source and Target, are
				// compared here.
				if(di.Functional.State == DiffState.NotApplicable)
				{
					oldShape = (Shape)di.Source;
					newShape = (Shape)di.Target;

					//  Informational
					if(oldShape.Name != newShape.Name)
					{
						di.Informational.Description += "Name has changed from \"" + oldShape.Name + "\" to \"" + newShape.Name + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					// Functional
					if(oldShape.StandardImage != newShape.StandardImage)
					{
						di.Functional.Description += "StandardImage has changed from \"" + oldShape.StandardImage + "\" to \"" + newShape.StandardImage + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(oldShape.ThumbnailImage != newShape.ThumbnailImage)
					{
						di.Functional.Description += "ThumbnailImage has changed from \"" + oldShape.ThumbnailImage + "\" to \"" + newShape.ThumbnailImage + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(oldShape.MasterXml != newShape.MasterXml)
					{
						di.Functional.Description += "MasterXml has changed from \"" + oldShape.MasterXml + "\" to \"" + newShape.MasterXml + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(oldShape.HotSpotX != newShape.HotSpotX)
					{
						di.Functional.Description += "HotSpotX has changed from \"" + oldShape.HotSpotX + "\" to \"" + newShape.HotSpotX + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(oldShape.HotSpotY != newShape.HotSpotY)
					{
						di.Functional.Description += "HotSpotY has changed from \"" + oldShape.HotSpotY + "\" to \"" + newShape.HotSpotY + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}



					di.SetUnchanged();
				}
			}

		}
	}
}
