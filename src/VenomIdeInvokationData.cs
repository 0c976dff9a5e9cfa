/*
 * Parses the command-line arguments into file paths, a goto line number and a new-instance choice,
 * then checks for a window of a process named VenomIDE2. When one exists and a file was given, the
 * first file name is sent to that instance unless the choice, or the user's answer to a prompt,
 * asks for a new instance. Callers read the fields after construction.
 */
using System.Collections.Generic;

namespace VenomIDE2
{
	using System.Windows.Forms;

	internal class VenomIdeInvokationData
	{
		internal List<string> FilePathNames = new List<string>();
		internal int GotoLineNumber;
		internal bool GotCommandLine;
		internal string[] CommandLineArgArray;
		internal bool PassedToPrimaryInstance;
		internal bool SecondaryInstance;
		internal char CreateNewInstance = 'Q'; // 'Q' means "ask user", otherwise specifies affirmative/negative respsonse

		internal VenomIdeInvokationData()
		{
			var helper = new WindowsNativeMethodsHelper();

			// Process command-line arguments
			ParseArguments(helper.CommandLineArgs());

			// Pass to primary instance if it exists
			SecondaryInstance = 0 != helper.FirstWindowHandleFromProcessName("VenomIDE2");
			if (SecondaryInstance)
			{
				if (GotCommandLine)
				{
					string fileName = FirstFileName();
					if (!VenomIdeExtensions.IsNullOrEmpty(fileName))
					{
						bool doNewInstance;
						switch (CreateNewInstance)
						{
							case 'Y':
							case 'y':
								doNewInstance = true;
								break;
							case 'N':
							case 'n':
								doNewInstance = false;
								break;
							// Any other -N letter prompts, as the 'Q' default does.
							default:
								DialogResult dr = MessageBox.Show("Open this item in a new instance of VenomIDE?",
																  @"VenomIDE",
																  MessageBoxButtons.YesNo);
								doNewInstance = dr == DialogResult.Yes;
								break;
						}
						if (!doNewInstance)
						{
							helper.SendMsg("VenomIDE2", fileName);
							PassedToPrimaryInstance = true;
						}
					}
				}
			}
		}

		private void ParseArguments(string[] commandLineArgs)
		{
			// Null or empty input leaves GotCommandLine false, so the constructor never hands off
			// a file.
			if (commandLineArgs == null || commandLineArgs.Length == 0) return;
			CommandLineArgArray = commandLineArgs;
			GotCommandLine = true;
			foreach (string s in commandLineArgs)
			{
				if (s.StartsWith("-") && s.Length >= 2)
				{
					switch (s[1])
					{
						case 'L':
							// For "-L42", GotoLineNumber becomes 42; an unparsable value leaves it
							// 0.
							int.TryParse(s.Substring(2), out GotoLineNumber);
							break;
						case 'N':
							if (s.Length >= 3)
								CreateNewInstance = s[2];
							break;
					}
				}
				else
				{
					FilePathNames.Add(s);
				}
			}
		}

		internal string FirstFileName()
		{
			return FilePathNames.Count > 0 ? FilePathNames[0] : null;
		}
	}
}
