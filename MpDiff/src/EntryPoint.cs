/*
 * Compares two management pack XML files given on the command line, writes the diff as XML, and
 * optionally creates or applies a lockfile. Main parses the switches, checks that both files
 * exist, and by default validates each against mommp.xsd from the working directory. It then loads
 * both into ManagementPack objects, runs DiffEngine, and writes the result to a file name that
 * does not yet exist. The two validation callbacks share the static errMsg buffer and the
 * validationStatus flag, which Main reads after each validating pass. In /l10n mode no diff XML or
 * console report is written; every item is marked locked and its lock status is reported instead.
 */
namespace MpDiff
{
	using System;
	using System.Xml;
	using System.Xml.Schema;
	using System.Text;
	using System.IO;

	using MpInfoModel;
	using MpDiff.Core;
	using MpDiff.LockSys;

	/// <summary>
	/// Console app wrapper for mpDiff.Core.DiffEngine.
	/// </summary>
	public class EntryPoint
	{
		#region Main
		/// <summary>
		/// Takes in MP source and target XML files and produces an
		/// "diff" XML file.
		/// </summary>
		/// <param name="args">Array of arguments for the program.</param>
		public static void Main(String[] args)
		{
			String sourceFName = null;
			String targetFName = null;
			// Default base name with no extension; ".xml" or "_N.xml" is added when the output is
			// written.
			String outputFName = "diffout";
			Char[] breaker = new Char[1] {':'};
			bool schemaValidate = true;
			bool ignoreKb = false;
			bool l10nMode = false;

			VerbositySpecifier verbose = new VerbositySpecifier();

			String LOCK_FILE = null;
			String CREATE_LOCK_FILE = null;
			
			if (args.Length < 2)
			{
				PrintUsage();
				return;
			}

			// Loop through all args, pulling out relevant parameters.
			foreach (String arg in args)
			{
				// Splitting on every colon and joining the pieces after the first back with ':'
				// keeps colons inside values, so "/src:C:\mp\a.xml" gives key "/src" and value
				// "C:\mp\a.xml". An argument with no colon gives an empty value.
				String[] parms = arg.Split(breaker);
				String key = parms[0];
				String val = "";

				for (int i=1; i<parms.Length; i++)
				{
					if (i == parms.Length-1)
					{
						val += parms[i];
					}
					else
					{
						val += parms[i] + ":";
					}
				}

				if (parms.Length < 1) continue;

				// Keys are compared in upper case, so "/Src" and "/SRC" match. Unknown switches
				// are ignored without a message.
				switch(key.ToUpper())
				{

				case "/SRC":
					sourceFName = val;
					break;
				case "/TGT":
					targetFName = val;
					break;

				case "/SCHEMA":
					// Only "off", in any case, turns validation off; any other value leaves it on.
					if (val.ToUpper() == "OFF")
					{
						schemaValidate = false;
					}
					break;
				case "/OUT":
					if (val.Length > 0)
					{
						outputFName = val;
					}
					// The extension is cut only if the last dot comes after the last directory
					// separator. So "out\diff.v1.xml" becomes "out\diff.v1", while "..\diff" keeps
					// its leading dots.
					int dotpos = outputFName.LastIndexOf('.');
					if (dotpos > outputFName.LastIndexOfAny(new Char[]{Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar}))
					{
						outputFName = outputFName.Substring(0,dotpos);
					}
					break;
				case "/CREATELOCK":
					if (val.Length > 0)
					{
						CREATE_LOCK_FILE = val;
					}
					break;
				case "/LOCK":
					if (val.Length > 0)
					{
						LOCK_FILE = val;
					}
					break;
				case "/V":
					// An invalid verbosity string stops the program before any file is read.
					if (!verbose.ParseCmdString(val))
					{
						Console.WriteLine(verbose.ErrorMessage);
						PrintUsage();
						return;
					}
					break;
				case "/L10N":
					l10nMode = true;
					break;
				case "/NOKB":
					string tmpStr = val;
					// TrimStart and TrimEnd with an empty char array remove white space, so " 1 "
					// still sets ignoreKb.
					tmpStr = tmpStr.TrimStart(new Char[]{});
					tmpStr = tmpStr.TrimEnd(new Char[]{});

					if (tmpStr == "1")
					{
						ignoreKb = true;
					}
					break;
				}
			}

			// Both /src and /tgt must be given. The empty checks below catch "/src:" given with no
			// value.
			if (sourceFName == null || targetFName == null)
			{
				PrintUsage();
				return;
			}
			if (sourceFName.Length < 1)
			{
				Console.WriteLine("\r\n");
				Console.WriteLine("ERROR: Source MP filename cannot be empty!");
				PrintUsage();
				return;
			}
			if (targetFName.Length < 1)
			{
				Console.WriteLine("\r\n");
				Console.WriteLine("ERROR: Target MP filename cannot be empty!");
				PrintUsage();
				return;
			}
			
			// Relative names resolve against the current directory, and the error shows that full
			// path.
			FileInfo fsource = new FileInfo(sourceFName);
			if (!fsource.Exists)
			{
				Console.WriteLine("\nERROR: Couldn't find source MP file: {0}", fsource.FullName);
				return;
			}
			FileInfo ftarget = new FileInfo(targetFName);
			if (!ftarget.Exists)
			{
				Console.WriteLine("\nERROR: Couldn't find target MP file: {0}", ftarget.FullName);
				return;
			}
	
			if (schemaValidate)
			{
				FileInfo xsdSource = new FileInfo("mommp.xsd");
				if (!xsdSource.Exists)
				{
					Console.WriteLine("\nERROR: Couldn't find the MOM MP schema file: mommp.xsd.");
					Console.WriteLine("This file must exist in the current working directory.");
					return;
				}

				// Loads schema.
				XmlTextReader tr = new XmlTextReader("mommp.xsd");
				// Problems found while reading the schema only go into errMsg and do not clear
				// validationStatus. They are shown only if a later validation error prints the
				// buffer.
				XmlSchema s = XmlSchema.Read(tr, new ValidationEventHandler(SchemaError));
				tr.Close();

				// Validates the source MP file against the schema.
				try
				{
					XmlTextReader tr1 = new XmlTextReader(sourceFName);
					XmlValidatingReader vr1 = new XmlValidatingReader(tr1);
					// No null XmlResolver here: with none, the validator never loads the schema added above.
					vr1.Schemas.Add(s);
					vr1.ValidationType = ValidationType.Schema;
					vr1.ValidationEventHandler += new ValidationEventHandler(ValidationError);

					// Reading to the end drives validation. Schema violations go to
					// ValidationError, while malformed XML throws and is reported by the catch
					// below.
					while (vr1.Read()) {}
					vr1.Close();

					// validationStatus is shared by both passes. It is still true when the target
					// pass starts, because a failed source pass returns here.
					if (!validationStatus)
					{
						Console.WriteLine("\r\n");
						Console.WriteLine("The supplied Source XML file: {0}, is not a valid MP XML file.", sourceFName);
						Console.WriteLine("XML SCHEMA VIOLATIONS:");
						Console.WriteLine("{0}\r\n", errMsg.ToString());
						return;
					}
				}
				catch (Exception)
				{
					Console.WriteLine("ERROR: Source file {0}, does not appear to be well-formed!", sourceFName);
					return;
				}
				
				// Validates the target MP file against the schema.
				try
				{
					XmlTextReader tr2 = new XmlTextReader(targetFName);
					XmlValidatingReader vr2 = new XmlValidatingReader(tr2);
					vr2.Schemas.Add(s);
					vr2.ValidationType = ValidationType.Schema;
					vr2.ValidationEventHandler += new ValidationEventHandler(ValidationError);

					while (vr2.Read()) {}
					vr2.Close();

					if (!validationStatus)
					{
						Console.WriteLine("\r\n");
						Console.WriteLine("The supplied Target XML file: {0}, is not a valid MP XML file.", targetFName);
						Console.WriteLine("XML SCHEMA VIOLATIONS:");
						Console.WriteLine("{0}\r\n", errMsg.ToString());
						return;
					}
				}
				catch (Exception)
				{
					Console.WriteLine("ERROR: Target file {0}, does not appear to be well-formed!", targetFName);
					return;
				}
			} // End if (schemaValidate)

			// Loads the inputs.
			XmlDocument ds = new XmlDocument();
			// With no resolver, loading does not fetch external resources such as DTDs referenced
			// by the file.
			ds.XmlResolver = null;
			ds.Load(sourceFName);
			ManagementPack sourceMP = new ManagementPack();
			sourceMP.ParseXml(ds);

			XmlDocument dt = new XmlDocument();
			dt.XmlResolver = null;
			dt.Load(targetFName);
			ManagementPack targetMP = new ManagementPack();
			targetMP.ParseXml(dt);
		
			// Runs Diff.
			DiffEngine engine = new DiffEngine(sourceMP, targetMP, ignoreKb, l10nMode);
			engine.Execute();

			// Calculates output file name based on the input name.
			int c = 1;
			// Picks the first free name: if diffout.xml exists it tries diffout_1.xml, then
			// diffout_2.xml, and so on, so existing results are never overwritten.
			FileInfo f = new FileInfo(outputFName + ".xml");
			while (f.Exists)
			{
				f = new FileInfo(outputFName+"_"+(c++)+".xml");
			}

			// Writes the output file.
			XmlDocument outXml = engine.ToXml();
			if (!l10nMode)
			{
				// The diff XML is built even in /l10n mode, but it is saved only outside that
				// mode.
				outXml.Save(f.FullName);
			}

			// Writes the lockfile, if specified.
			if (CREATE_LOCK_FILE != null)
			{
				// Uses its own collection, so the locks forced on in /l10n mode below are not
				// written to this file.
				LockCollection lcfs = new LockCollection();
				lcfs.PopulateFromDiffEngine(engine);
				lcfs.SaveToXmlFile(CREATE_LOCK_FILE);
			}
			
			if (l10nMode)
			{
				LockCollection lcfl = new LockCollection();
				lcfl.PopulateFromDiffEngine(engine);
				
				foreach (string s in lcfl.Items.Keys)
				{
					LockItem li = (LockItem)lcfl.Items[s];
					// Every item gets all four lock kinds set, so ReportLockStatus checks the diff
					// against a fully locked pack.
					li.FunctionalLocked = true;
					li.InformationalLocked = true;
					li.DeploymentLocked = true;
					li.OrganizationalLocked = true;
				}
				lcfl.ReportLockStatus(engine);
			}
			
			if (!l10nMode)
			{
				// The verbosity parsed from /v chooses which item groups the text report shows.
				Console.Write(engine.ToString(verbose));
			}
			
			// Applies a lockfile, if specified.
			if (LOCK_FILE != null)
			{
				LockCollection lcff = new LockCollection();
				// Runs after the report is printed, so lockfile results appear after the diff
				// summary, and in /l10n mode after the forced-lock report too.
				lcff.PopulateFromFile(LOCK_FILE);
				lcff.ReportLockStatus(engine);
			}
		}

		/// <summary>
		/// Callback for schema errors.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args"></param>
		private static void SchemaError(Object sender, ValidationEventArgs args)
		{
			// Adds the message to errMsg but does not mark the input invalid.
			errMsg.AppendFormat("SCHEMA ERROR: {0}\r\n", args.Message);
		}
		
		/// <summary>
		/// Callback for schema validation errors.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args"></param>
		private static void ValidationError(Object sender, ValidationEventArgs args)
		{
			// Any single validation event marks the file being read as invalid; every message is
			// collected for the printed report.
			errMsg.AppendFormat("Validation Error: {0}\n", args.Message);
			validationStatus = false;
		}

		/// <summary>
		/// Prints the usuage for this program.
		/// </summary>
		public static void PrintUsage()
		{
			Console.WriteLine();
			Console.WriteLine("USAGE:");
			Console.WriteLine("\tMpDiff.exe /src:<sourceMpFile.xml> /tgt:<targetMpFile.xml> [/out:<outfile.xml>] [/v:u|c|a|d] [/createLock:<fileName>] [/lock:<fileName>] [/schema:on|off]");
			Console.WriteLine();
			Console.WriteLine("REQUIRED ARGUMENTS:");
			Console.WriteLine("\t/src: - The source ManagementPack XML file.");
			Console.WriteLine("\t/tgt: - The target ManagementPack XML file.");
			Console.WriteLine();
			Console.WriteLine("OPTIONAL ARGUMENTS:");
			Console.WriteLine("\t/lock:         - Apply a lockfile against the diff result.");
			Console.WriteLine("\t/createLock:   - Create a lockfile from this diff result.");
			Console.WriteLine("\t                   EXAMPLE: /createLock:lockfile.xml");
			Console.WriteLine("\t/schema:       - Whether to validate against MOM XSD (default is 'on')");
			Console.WriteLine("\t/out:          - The XML diff result file to output (default is 'diffout.xml').");
			Console.WriteLine("\t/v:            - Verbosity level.");
			Console.WriteLine("\t                   u = Show unchanged items.");
			Console.WriteLine("\t                   c = Show changed items.");
			Console.WriteLine("\t                   a = Show added items.");
			Console.WriteLine("\t                   d = Show deleted items.");
			Console.WriteLine();
		}
		#endregion

		/// <summary>
		/// Used to store schema and validation errors.
		/// </summary>
		private static StringBuilder errMsg = new StringBuilder();

		/// <summary>
		/// Variable used to store if the supplied file validated.
		/// </summary>
		private static bool validationStatus = true;
	} // End class EntryPoint
} // End namespace MpDiff
