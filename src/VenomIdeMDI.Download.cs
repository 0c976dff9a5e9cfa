/*
 * Sends source code to the board either as the active editor's single file or as a list built from
 * the open project. Both paths go through the same gates: CheckForSyntaxErrors must return false
 * and the terminal must report CanTransmit. Then PrepareForDownload is awaited, each file's
 * Download is called with last-file and first-file flags, and focus moves to the terminal. Any
 * gate that fails ends the attempt, sometimes after a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;

namespace VenomIDE2
{
    public partial class VenomIdeMDI : Form
    {
        internal async Task downloadCurrentEditWindow()
        {
            EditorForm edit = this.ActiveEditForm;
            if (edit != null)
            {
                DialogResult result;
                // Files in a project get a confirmation because they are normally sent with their
                // project; any answer other than Yes cancels.
                if (edit.IsInProject)
                {
                    result = MessageBox.Show("This file is part of a project - really download it separately?", "Download file", MessageBoxButtons.YesNo);
                    if (result != DialogResult.Yes)
                        return;
                }
                else if(Path.GetExtension(edit.FilePathName).UncasedEquals(".vnm") == false)
                {
                    result = MessageBox.Show($"'{edit.FileName}' is not a Venom code file (*.vnm) - are you sure you want to download it?", "Download file", MessageBoxButtons.YesNo);
                    if (result != DialogResult.Yes)
                        return;
                }

                if (this.CheckForSyntaxErrors() == false)
                {
                    if (this.terminalForm.CanTransmit())
                    {
                        await this.PrepareForDownload();

                        // A lone file counts as both last and first in its program.
                        edit.sourceCode.Download(true, true, project);

                        this.terminalForm.ExplicitFocus();
                    }
                }
            }
        }

        internal async Task DownloadProject(bool ChangedFilesOnly)
        {
            if (this.project.IsOpen)
            {
                if (this.CheckForSyntaxErrors() == false)
                {
                    if (this.terminalForm.CanTransmit())
                    {
                        List<SourceCode> sourceCodeDownLoadList = ProjectDownLoadList(ChangedFilesOnly);
                        // Returning on an empty list also keeps the Last and First calls below
                        // from running on an empty sequence.
                        if (sourceCodeDownLoadList.Count == 0)
                        {
                            MessageBox.Show("No files detected that need download.", "Download");
                            return;
                        }

                        await this.PrepareForDownload();

                        if (this.ResetBeforeDownload)
                        {
                            this.SendVm2Line(";VenomIDE: Reset VM2 before download.");

                            // A changed-files download keeps what is on the board, while a full
                            // project download clears it.
                            VM2ResetType resetType = (ChangedFilesOnly) ? VM2ResetType.ClearMemoryNo : VM2ResetType.ClearMemoryYes;
                            // A false result from the reset stops the download before any file is
                            // sent.
                            if(await ResetVM2(resetType) == false)
                            {
                                MessageBox.Show("VM2 did not respond to Reset - Please try again.", "Reset before download");
                                return;
                            }
                        }

                        // For a list A, B, C, A gets first=true, C gets last=true, and B gets both
                        // false; with a one-file list both flags are true. Files are matched with
                        // ==.
                        SourceCode lastFileInProgram = sourceCodeDownLoadList.Last();
                        SourceCode firstFileInProgram = sourceCodeDownLoadList.First();

                        foreach (SourceCode sourceCode in sourceCodeDownLoadList)
                        {
                            sourceCode.Download(sourceCode == lastFileInProgram, sourceCode == firstFileInProgram, this.project);
                        }

                        this.terminalForm.ExplicitFocus();
                    }
                }
            }
            else
            {
                MessageBox.Show("There is no project open.", "Download project");
            }
        }
    }
}
