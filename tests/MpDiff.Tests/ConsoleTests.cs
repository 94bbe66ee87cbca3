/*
 * Runs the built MpDiff.exe under Mono as a separate process against the sample packs, then checks
 * its console text and the files it leaves. Each test makes a fresh temp folder with NewFolder,
 * and Run uses that folder as the working directory. Relative names such as diffout.xml or
 * missing.xml therefore resolve there, and runs never see each other's results. Only standard
 * output is captured.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace MpDiff.Tests
{
	/// <summary>
	/// The console's jobs, run as a user runs MpDiff.exe: arguments in, files and console text out.
	/// </summary>
	public class ConsoleTests
	{
		internal static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
		internal static readonly string Source = Path.Combine(Here, "samples", "source.xml");
		internal static readonly string Target = Path.Combine(Here, "samples", "target.xml");

		/// <summary>
		/// Runs a program of the test folder under Mono in the given folder; returns what it printed.
		/// </summary>
		internal static string Run(string folder, string program, params string[] args)
		{
			// Each argument is wrapped in quotes. With no arguments, Join gives an empty string,
			// so the command still ends in a pair of quotes and the program receives one empty
			// argument.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Here, program) + "\" \"" + string.Join("\" \"", args) + "\"");
			start.WorkingDirectory = folder;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process process = Process.Start(start))
			{
				// Reading to the end before waiting keeps a full output pipe from blocking the
				// child; the 120000 ms wait then fails the test with the captured output as its
				// message.
				string output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(120000), output);
				return output;
			}
		}

		/// <summary>
		/// A new working folder, holding mommp.xsd unless told otherwise.
		/// </summary>
		internal static string NewFolder(bool withSchema = true)
		{
			// A GUID in N format, 32 hex digits with no hyphens, gives each call a folder of its
			// own.
			string folder = Path.Combine(Path.GetTempPath(), "mpdiff-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			if (withSchema)
			{
				// Leaving the schema out is how the missing-schema case below is set up.
				File.Copy(Path.Combine(Here, "mommp.xsd"), Path.Combine(folder, "mommp.xsd"));
			}
			return folder;
		}

		static string MpDiff(string folder, params string[] args)
		{
			return Run(folder, "MpDiff.exe", args);
		}

		[Fact]
		public void Compare_prints_each_area_and_writes_a_new_result_file()
		{
			string folder = NewFolder();
			string output = MpDiff(folder, "/src:" + Source, "/tgt:" + Target, "/v:e");

			// /v:e prints one row per item: four category states, each padded to eight characters
			// and tab-separated, then the braced id. Added becomes Added plus three spaces; the
			// nine-letter Unchanged is not cut.
			Assert.Contains("Changed \tUnchanged\tUnchanged\tUnchanged\t{op-admin}", output);
			Assert.Contains("Unchanged\tUnchanged\tUnchanged\tUnchanged\t{op-night}", output);
			Assert.Contains("Added   \tAdded   \tAdded   \tAdded   \t{pr-mem}", output);
			Assert.Contains("Deleted \tDeleted \tDeleted \tDeleted \t{pr-old}", output);

			// The samples change one item in every area: each set holds a Changed item, with a
			// description naming the member and both values.
			XmlDocument result = new XmlDocument();
			result.Load(Path.Combine(folder, "diffout.xml"));
			XmlNodeList sets = result.SelectNodes("/MpDiff/set");
			// The samples give 16 sets, and each set's name must also appear in the output on a
			// line ending in CRLF.
			Assert.Equal(16, sets.Count);
			foreach (XmlElement set in sets)
			{
				Assert.True(set.SelectSingleNode("item/*[state='Changed']") != null, set.GetAttribute("name"));
				Assert.Contains(set.GetAttribute("name") + "\r\n", output);
			}
			// The XML id attribute drops the braces that the printed rows show, and the desc text
			// keeps its trailing CRLF.
			Assert.Equal("EmailAddress has changed from \"admin@example.com\" to \"ops@example.com\"\r\n",
				result.SelectSingleNode("//item[@id='op-admin']/funcStatus/desc").InnerText);

			// An existing result is never overwritten; /out: names the file.
			MpDiff(folder, "/src:" + Source, "/tgt:" + Target);
			MpDiff(folder, "/src:" + Source, "/tgt:" + Target, "/out:named.xml");
			Assert.True(File.Exists(Path.Combine(folder, "diffout_1.xml")));
			Assert.True(File.Exists(Path.Combine(folder, "named.xml")));
		}

		[Fact]
		public void Verbosity_chooses_the_rows_printed()
		{
			// /v:a keeps only rows of added items, and /v:u only rows of items unchanged in every
			// category.
			string added = MpDiff(NewFolder(), "/src:" + Source, "/tgt:" + Target, "/v:a");
			Assert.Contains("{pr-mem}", added);
			Assert.DoesNotContain("{pr-cpu}", added);
			Assert.DoesNotContain("{op-admin}", added);

			string unchanged = MpDiff(NewFolder(), "/src:" + Source, "/tgt:" + Target, "/v:u");
			Assert.Contains("{pr-cpu}", unchanged);
			Assert.DoesNotContain("{pr-mem}", unchanged);
		}

		[Fact]
		public void Validation_names_an_invalid_or_broken_file_and_a_missing_schema()
		{
			string folder = NewFolder();
			string unknown = Path.Combine(folder, "unknown.xml");
			// Four bad inputs: an element the schema lacks, a wrong root, an operator without
			// OperatorId, and text that is not XML.
			File.WriteAllText(unknown, "<ManagementPack><Colour>red</Colour></ManagementPack>");
			string otherRoot = Path.Combine(folder, "root.xml");
			File.WriteAllText(otherRoot, "<Pack><Description>x</Description></Pack>");
			string noId = Path.Combine(folder, "noid.xml");
			File.WriteAllText(noId, "<ManagementPack><Operators><Operator><Name>x</Name></Operator></Operators></ManagementPack>");
			string broken = Path.Combine(folder, "broken.xml");
			File.WriteAllText(broken, "not xml at all");

			string output = MpDiff(folder, "/src:" + unknown, "/tgt:" + Target);
			// A schema failure names the file and lists each violation, here the unknown Colour
			// element.
			Assert.Contains("The supplied Source XML file: " + unknown + ", is not a valid MP XML file.", output);
			Assert.Contains("XML SCHEMA VIOLATIONS:", output);
			Assert.Contains("Colour", output);
			Assert.Contains("is not a valid MP XML file", MpDiff(folder, "/src:" + Source, "/tgt:" + otherRoot));
			Assert.Contains("OperatorId", MpDiff(folder, "/src:" + noId, "/tgt:" + Target));
			Assert.Contains("Target file " + broken + ", does not appear to be well-formed!", MpDiff(folder, "/src:" + Source, "/tgt:" + broken));
			Assert.False(File.Exists(Path.Combine(folder, "diffout.xml")));

			string noSchema = NewFolder(false);
			Assert.Contains("Couldn't find the MOM MP schema file: mommp.xsd.", MpDiff(noSchema, "/src:" + Source, "/tgt:" + Target));
			// /schema:off skips validation, so the run succeeds without mommp.xsd and writes
			// diffout.xml.
			MpDiff(noSchema, "/src:" + Source, "/tgt:" + Target, "/schema:off");
			Assert.True(File.Exists(Path.Combine(noSchema, "diffout.xml")));
		}

		[Fact]
		public void CreateLock_writes_a_lock_for_every_item()
		{
			string folder = NewFolder();
			MpDiff(folder, "/src:" + Source, "/tgt:" + Target, "/createLock:locks.xml");

			XmlDocument locks = new XmlDocument();
			locks.Load(Path.Combine(folder, "locks.xml"));
			// One lockItem per item across all sets, 21 for the samples, keyed by the braced id
			// with the set's name in area.
			Assert.Equal(21, locks.SelectNodes("/locks/lockItem").Count);
			Assert.Equal("Operators", locks.SelectSingleNode("/locks/lockItem[@ID='{op-admin}']/area").InnerText);
		}

		[Fact]
		public void Lock_reports_the_locked_categories_that_changed()
		{
			string folder = NewFolder();
			// op-admin locks Functional, which its EmailAddress change touches; op-night locks the
			// same but is unchanged; pv-disk locks only Informational.
			File.WriteAllText(Path.Combine(folder, "locks.xml"),
				"<locks>" +
				"<lockItem ID='{op-admin}'><name>Administrator</name><area>Operators</area><func>True</func></lockItem>" +
				"<lockItem ID='{op-night}'><name>Night shift</name><area>Operators</area><func>True</func></lockItem>" +
				"<lockItem ID='{pv-disk}'><name>Free disk space</name><area>Providers</area><info>True</info></lockItem>" +
				"</locks>");

			string output = MpDiff(folder, "/src:" + Source, "/tgt:" + Target, "/lock:locks.xml");
			// Asserting only past the heading keeps the earlier rows from matching; if the heading
			// is missing, IndexOf gives -1 and Substring throws, which fails the test.
			string violations = output.Substring(output.IndexOf(" LOCK VIOLATIONS"));
			// Violation lines are separated by a bare LF, unlike the CRLF after set names.
			Assert.Contains("ID: {op-admin}\nName: Administrator\nArea: Operators\n\tFunctional violated lock.", violations);
			Assert.DoesNotContain("{op-night}", violations);
			Assert.DoesNotContain("{pv-disk}", violations);
		}

		[Fact]
		public void Localization_mode_locks_every_item_ignores_names_and_writes_no_file()
		{
			string folder = NewFolder();
			string output = MpDiff(folder, "/src:" + Source, "/tgt:" + Target, "/L10N");

			Assert.Contains(" LOCK VIOLATIONS", output);
			Assert.Contains("ID: {op-admin}", output);
			Assert.Contains("ID: {pr-mem}", output);
			// Only the name of this notification group changed.
			Assert.DoesNotContain("{ng-ops}", output);
			Assert.DoesNotContain("{pr-cpu}", output);
			Assert.False(File.Exists(Path.Combine(folder, "diffout.xml")));
		}

		[Fact]
		public void NoKb_leaves_the_knowledge_bases_out()
		{
			string folder = NewFolder();
			Assert.Contains("KnowledgeBases", MpDiff(folder, "/src:" + Source, "/tgt:" + Target, "/v:e"));
			// /out:nokb.xml names this run's result, so the check below reads it and not the first
			// run's diffout.xml.
			string output = MpDiff(folder, "/src:" + Source, "/tgt:" + Target, "/v:e", "/NOKB:1", "/out:nokb.xml");

			Assert.DoesNotContain("KnowledgeBases", output);
			Assert.Contains("{op-admin}", output);
			Assert.DoesNotContain("KnowledgeBases", File.ReadAllText(Path.Combine(folder, "nokb.xml")));
		}

		[Fact]
		public void Argument_errors_print_the_usage_or_name_the_problem()
		{
			string folder = NewFolder();
			// With no arguments, Run still passes one empty argument, and that also draws the
			// usage text, as does a missing /tgt.
			Assert.Contains("USAGE:", MpDiff(folder));
			Assert.Contains("USAGE:", MpDiff(folder, "/src:" + Source, "/v:e"));
			Assert.Contains("ERROR: Source MP filename cannot be empty!", MpDiff(folder, "/src:", "/tgt:" + Target));
			// A relative name is reported as its full path under the working folder.
			Assert.Contains("ERROR: Couldn't find source MP file: " + Path.Combine(folder, "missing.xml"), MpDiff(folder, "/src:missing.xml", "/tgt:" + Target));
			Assert.Contains("ERROR: Couldn't find target MP file", MpDiff(folder, "/src:" + Source, "/tgt:missing.xml"));
		}
	}
}
