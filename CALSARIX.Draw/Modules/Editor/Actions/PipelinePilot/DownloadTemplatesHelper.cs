/*
 * Downloads template data from links returned by a remote protocol run, writes the SD file records
 * as mol files on disk, and registers them as abbreviation toolbars for the sequence editor. A
 * caller builds request parameters with GetInputParameters, then passes the run's results to
 * ProcessResult. ProcessResult saves the SD file to a temp path, ProcessSDFile splits it into
 * records, and CreateMolFiles writes each record into a per-class folder. CreateMolFiles then adds
 * toolbars to the static lists in StandardAbbreviations and SequenceModeEx and refreshes the
 * editor. A stored user key holds the last download timestamp: ProcessTimeStamp writes it,
 * GetInputParameters sends it back as a threshold, and DeleteAndDownloadTemplates removes it along
 * with the downloaded folders and "HUB" toolbars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using static CALSARIX.Draw.Chemistry.Sgroup;
using CALSARIX.Draw.Editor.EditorControl.dialogs;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using System.IO;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
   public class DownloadTemplatesHelper
   {
      /// <summary>
      /// User key for the timestamp of the last download. ProcessTimeStamp writes it,
      /// GetInputParameters reads it as the date threshold, and DeleteAndDownloadTemplates deletes
      /// it.
      /// </summary>
      private const string TemplatesDownloadedTimeStamp = "TemplatesDownloadedTimeStamp";

      /// <summary>
      /// User key that this class only deletes, in DeleteAndDownloadTemplates.
      /// </summary>
      private const string NumTemplatesKey = "Num of Templates Downloaded";
      /// <summary>
      /// Ends with a backslash so that plain concatenation in CustomDictionaryFilename yields a
      /// file inside this folder.
      /// </summary>
      private static string CentralLibAbbreviationToolbar = DrawUtil.ApplicationDataPathString + "Custom Sequence Templates\\";
      /// <summary>
      /// File that SaveAbbreviationToolbarInfo serializes the category map into; ClearFolder
      /// deletes it.
      /// </summary>
      internal static string CustomDictionaryFilename = CentralLibAbbreviationToolbar + "CentralLibAbbreviationToolbar.xml";
      /// <summary>
      /// Editor whose tools, prefs, UI and change flags are updated by the download and reset
      /// paths.
      /// </summary>
      public EditorModule _Editor;

      /// <summary>
      /// Shared writer used to pull the mol block, the name, the class and other field values out
      /// of each SD record string.
      /// </summary>
      SDFMolfileWriter molFileWriter = new SDFMolfileWriter();

      public DownloadTemplatesHelper(EditorModule editor)
      {
         this._Editor = editor;
      }

      /// <summary>
      /// The threshold comes from the stored timestamp key, or from a fixed default when no
      /// download has been recorded or the key was deleted by DeleteAndDownloadTemplates.
      /// </summary>
      public Dictionary<string, string[]> GetInputParameters(string libraryName)
      {
         Dictionary<string, string[]> inputParams = new Dictionary<string, string[]>();

         inputParams.Add("SCSR Templates Hub Libraries", new string[] { libraryName });

         inputParams.Add("Date Threshold", new string[] { DrawUtil.GetUserKey(TemplatesDownloadedTimeStamp, "01/01/1999") });

         return inputParams;
      }

      /// <summary>
      /// Unlike GetInputParameters, no date threshold is sent, so the config request depends only
      /// on the library.
      /// </summary>
      public Dictionary<string, string[]> GetInputParametersForConfigFileDownload(string libraryName)
      {
         Dictionary<string, string[]> inputParams = new Dictionary<string, string[]>();

         inputParams.Add("Library Name", new string[] { libraryName });

         return inputParams;
      }

      /// <summary>
      /// Every link containing ".txt" is downloaded to the same temp path, so only the last
      /// matching link's content is read. The second line of that file becomes the new stored
      /// timestamp; with fewer than two lines the key is left unchanged. The temp file is then
      /// deleted, and a failed delete is ignored.
      /// </summary>
      public void ProcessTimeStamp(DrawProtocolResults drawProtocolResults, string userName, string password)
      {
         if (drawProtocolResults != null && drawProtocolResults.WebExportResults != null)
         {
            // create a temporary file name (full path) to save SDF File 
            String localExportFileName = string.Empty;

            // Keys must be strings and values string arrays; any other entry type throws
            // InvalidCastException out of this method.
            foreach (DictionaryEntry result in drawProtocolResults.WebExportResults)
            {
               string portName = (string)result.Key;
               foreach (string link in (string[])result.Value)
               {
                  // Matches ".txt" anywhere after the first character, not only at the end of the
                  // link.
                  if (link.LastIndexOf(".txt") > 0)
                  {
                     WebClient webclient = new WebClient();
                     localExportFileName = Path.GetTempPath() + "Draw_Temp_TimeStampTxtFile.txt";
                     webclient.Credentials = new NetworkCredential(userName, password);
                     webclient.DownloadFile(link, localExportFileName);
                  }
               }
            }

            // When no link matched, the name is still empty and File.Exists returns false, so the
            // stored timestamp is not touched.
            if (File.Exists(localExportFileName))
            {
               List<string> lines = File.ReadLines(localExportFileName).ToList();
               if (lines.Count > 1)
               {
                  DrawUtil.SetUserKey(TemplatesDownloadedTimeStamp, lines[1]);
               }

               try
               {
                  File.Delete(localExportFileName);
               }
               catch { }
            }
         }
      }


      /// <summary>
      /// fileCount is the number of records found in the downloaded SD file. It stays 0 when
      /// nothing was downloaded or when an error occurs before ProcessSDFile returns.
      /// </summary>
      public bool ProcessResult(DrawProtocolResults drawProtocolResults, string userName, string password, string libraryName, bool isDownloadingNewTemplatesOnly, out int fileCount)
      {
         bool success = false;
         fileCount = 0;

         // create a temporary file name (full path) to save SDF File 
         String localExportFileName = string.Empty;
         try
         {

            if (drawProtocolResults != null && drawProtocolResults.WebExportResults != null)
            {
               foreach (DictionaryEntry result in drawProtocolResults.WebExportResults)
               {
                  string portName = (string)result.Key;
                  foreach (string link in (string[])result.Value)
                  {
                     // ".sd" also matches every ".sdf" link. All matches share one temp path, so
                     // the last downloaded file is the one processed.
                     if (link.LastIndexOf(".sd") > 0 || link.LastIndexOf(".sdf") > 0)
                     {

                        WebClient webclient = new WebClient();
                        localExportFileName = Path.GetTempPath() + "Draw_Temp_SDFile.sd";
                        webclient.Credentials = new NetworkCredential(userName, password);
                        webclient.DownloadFile(link, localExportFileName);
                     }
                  }
               }

               if (File.Exists(localExportFileName))
               {
                  // The count is taken before records are written, so it includes records that
                  // CreateMolFiles later skips.
                  fileCount = ProcessSDFile(localExportFileName, libraryName, isDownloadingNewTemplatesOnly);
               }
            }
         }
         catch (Exception ex)
         {
            // Download and processing errors are reported in a message box instead of being thrown
            // to the caller.
            MessageBox.Show("An error occured while downloading templates from Centralized Library" + Environment.NewLine + ex.Message, "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
         finally
         {
            // Runs even after an error, so the temp SD file does not linger. An exception from
            // File.Delete here is not caught by this method.
            if (File.Exists(localExportFileName))
            {
               //Delete the template file. 
               File.Delete(localExportFileName);
            }
         }


         return success;
      }

      /// <summary>
      /// Lines are gathered until the gathered text contains "$$$$", and each such block becomes
      /// one record. For lines "A", "$$$$", "B", "$$$$", "C", two records are produced; text after
      /// the last "$$$$" is dropped.
      /// </summary>
      private int ProcessSDFile(String SDFFilePath, string libraryName, bool isDownloadingNewTemplatesOnly)
      {
         StringBuilder sb = new StringBuilder();
         List<string> molFileList = new List<string>();
         using (StreamReader reader = File.OpenText(SDFFilePath))
         {
            while (reader.Peek() >= 0)
            {
               sb.AppendLine(reader.ReadLine());
               if (sb.ToString().Contains("$$$$"))
               {
                  molFileList.Add(sb.ToString());
                  sb = new StringBuilder();
                  Console.Write(".");
               }
               // Pumps the UI message loop once per line so the window stays responsive during a
               // long read.
               Application.DoEvents();
            }
         }
         // The returned string from CreateMolFiles is ignored; only the record count reaches the
         // caller.
         int count = molFileList.Count;
         CreateMolFiles(molFileList.ToArray(), libraryName, isDownloadingNewTemplatesOnly);
         return count;
      }

      /// <summary>
      /// Writes each record as &lt;base&gt;\&lt;CLASS&gt;-HUB\&lt;name&gt;.mol and groups the
      /// display names and paths by folder. It then builds one abbreviation toolbar per folder and
      /// files it into a sequence category. The result is empty both on success and after a caught
      /// error.
      /// </summary>
      private string CreateMolFiles(string[] currentSDFStringArray, string libraryName, bool isDownloadingNewTemplatesOnly)
      {
         if (currentSDFStringArray == null)
            return string.Empty;

         if (currentSDFStringArray.Length == 0)
            return string.Empty;

         try
         {
            // All output for a library goes under its own subfolder of "Centralized Templates",
            // which is the tree DeleteAndDownloadTemplates clears.
            string baseFolderPath = Path.Combine(DrawUtil.ApplicationDataPathString + "Custom Sequence Templates", "Centralized Templates", libraryName);

            int leng = currentSDFStringArray.Length;
            // Folder name -> (display name -> written mol file path); this is the source for the
            // toolbars built after the loop.
            Dictionary<string, Dictionary<string, string>> fileNameFilePathDict = new Dictionary<string, Dictionary<string, string>>();
            // Collects entries for consecutive records in the same folder; it is flushed into
            // fileNameFilePathDict when the folder changes and at the last record.
            Dictionary<string, string> currentDictionary = new Dictionary<string, string>();
            string currentFolderName = string.Empty;
            // Both lookups below are keyed "<folder>-<display name>", such as "AA-HUB-Ala", which
            // matches the key rebuilt when the abbreviations are created.
            Dictionary<string, string> fileNameReleaseDateDict = new Dictionary<string, string>();
            Dictionary<string, string> fileNameCodeDict = new Dictionary<string, string>();
            // Each record has its own try block, so an exception, including the "Export Failed"
            // ones thrown below, skips only that record.
            for (int count = 0; count < leng; count++)
            {
               try
               {
                  // An empty result means the record had no readable mol block and is rejected
                  // through the final else.
                  string currentSDFtoMolConversion = this.molFileWriter.GetMolecule(currentSDFStringArray[count], false);

                  string fileName = string.Empty;
                  if (currentSDFtoMolConversion != string.Empty)
                  {
                     fileName = this.molFileWriter.GetFileName(currentSDFStringArray[count], "SCSR_NAME");
                     // Long names are cut to their first 190 characters plus "...", so a
                     // 250-character name becomes 193 characters.
                     if (fileName.Length > 200)
                     {
                        fileName = fileName.Substring(0, 190) + "...";
                     }

                     // Keeps the name before invalid characters are stripped. It is the
                     // display-name key, while the stripped form is used only for the file on
                     // disk.
                     string oneLetterName = fileName;
                     // The class is read from the upper-cased record, so class "aa" gives folder
                     // "AA-HUB". The "-HUB" suffix is what ClassName and the reset's "HUB" filter
                     // rely on.
                     string folderName = this.molFileWriter.GetFolderName(currentSDFStringArray[count].ToUpper(), "SCSR_CLASS") + @"-HUB";
                     string folderPath = Path.Combine(baseFolderPath, folderName);
                     // Rejects class values that resolve outside the library folder, such as ones
                     // containing "..\"; the thrown exception skips the record.
                     if (!IsInsideFolder(baseFolderPath, folderPath))
                     {
                        throw new Exception("Export Failed for record " + (count + 1).ToString() + ": Invalid class folder in SDF record");
                     }
                     string scsrCode = this.molFileWriter.GetFieldData(currentSDFStringArray[count], "SCSR_CODE");

                     // The last-updated date is preferred, and the creation date is used only when
                     // the former is empty.
                     string releaseDate = this.molFileWriter.GetFieldData(currentSDFStringArray[count], "DateLastUpdated");
                     if (string.IsNullOrEmpty(releaseDate))
                     {
                        releaseDate = this.molFileWriter.GetFieldData(currentSDFStringArray[count], "DateCreated");
                     }

                     if (!string.IsNullOrEmpty(releaseDate))
                     {
                        // For duplicate folder and name pairs, the first record's date is kept.
                        string dictkey = folderName + "-" + fileName;
                        if (!fileNameReleaseDateDict.ContainsKey(dictkey))
                           fileNameReleaseDateDict.Add(dictkey, releaseDate);
                     }

                     if (!string.IsNullOrEmpty(scsrCode))
                     {
                        // A code of "." is treated as no code, so the display name is later used
                        // as the one-letter name.
                        if (!scsrCode.Equals("."))
                        {
                           string dictKey = folderName + "-" + fileName;
                           if (!fileNameCodeDict.ContainsKey(dictKey))
                              fileNameCodeDict.Add(dictKey, scsrCode);
                        }
                     }

                     // On a folder change, the finished group is merged into an earlier group of
                     // the same folder, or stored as is. Non-adjacent records of one class
                     // therefore end up in one toolbar.
                     if (!string.IsNullOrEmpty(currentFolderName))
                     {
                        if (!currentFolderName.Equals(folderName))
                        {
                           if (fileNameFilePathDict.ContainsKey(currentFolderName))
                           {
                              foreach (KeyValuePair<string, string> item in currentDictionary)
                              {
                                 // A display name already stored for this folder keeps its first
                                 // path.
                                 if (!fileNameFilePathDict[currentFolderName].ContainsKey(item.Key))
                                    fileNameFilePathDict[currentFolderName].Add(item.Key, item.Value);
                              }
                           }
                           else
                           {
                              fileNameFilePathDict.Add(currentFolderName, currentDictionary);
                           }

                           currentDictionary = new Dictionary<string, string>();
                        }
                     }
                     currentFolderName = folderName;
                     string filePath = string.Empty;
                     // This path is provisional; it is rebuilt below from the cleaned file name
                     // before anything is written.
                     if (folderPath.EndsWith("\\"))
                     {
                        filePath = folderPath + fileName + ".mol";
                     }
                     else
                     {
                        filePath = folderPath + "\\" + fileName + ".mol";
                     }
                     // oneLetterName still equals fileName here, so any non-empty name gains
                     // ".mol". An empty name leaves fileName empty and leads to the "Filename
                     // field missing" exception.
                     if (oneLetterName != string.Empty)
                     {
                        fileName = oneLetterName + ".mol";
                     }
                     if (fileName != string.Empty)
                     {
                        // Only these eight characters are removed. Names that differ only in them
                        // map to the same file, and the later record overwrites the earlier file.
                        fileName = fileName.Replace(":", "").Replace("*", "").Replace("?", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace(@"\", "").Replace("/", "");
                        if (!Directory.Exists(path: folderPath))
                        {
                           Directory.CreateDirectory(path: folderPath);
                        }

                        if (Directory.Exists(path: folderPath))
                        {
                           if (folderPath.EndsWith("\\"))
                           {
                              filePath = folderPath + fileName;
                           }
                           else
                           {
                              filePath = folderPath + "\\" + fileName;
                           }

                           try
                           {
                              // Overwrites any existing file of that name, such as one written by
                              // an earlier download.
                              File.WriteAllText(filePath, currentSDFtoMolConversion);
                              // Within a group, the first record for a display name keeps its
                              // path; a later duplicate is still written to disk.
                              if (!currentDictionary.ContainsKey(oneLetterName))
                              {
                                 currentDictionary.Add(oneLetterName, filePath);
                              }
                           }
                           catch
                           {
                              Application.DoEvents();
                           }

                           // The group still open when the last record is reached is stored here,
                           // or merged into its folder's entry if one exists. If the last record
                           // fails, that final group is never added.
                           if (count == leng - 1)
                           {
                              if (fileNameFilePathDict != null && !fileNameFilePathDict.ContainsKey(currentFolderName))
                              {
                                 fileNameFilePathDict.Add(currentFolderName, currentDictionary);
                              }
                              else if (fileNameFilePathDict != null)
                              {
                                 foreach (KeyValuePair<string, string> item in currentDictionary)
                                 {
                                    if (!fileNameFilePathDict[currentFolderName].ContainsKey(item.Key))
                                       fileNameFilePathDict[currentFolderName].Add(item.Key, item.Value);
                                 }
                              }
                           }
                        }
                        else
                        {

                           // Returns before any toolbar is built, so records written so far stay
                           // on disk without being registered.
                           return "Export Failed: Invalid Path";
                        }
                     }
                     else
                     {
                        throw new Exception("Export Failed for record " + (count + 1).ToString() + ": Filename field missing from SDF record");
                     }
                  }
                  else
                  {
                     throw new Exception("Export Failed for record " + (count + 1).ToString() + ": Error reading molfile from SDF");
                  }
               }
               catch
               {
                  // Per-record failures are swallowed silently; the messages built in the throws
                  // above are never shown.
                  Application.DoEvents();
               }
            }

            // Toolbars are built only when at least one record was written and grouped.
            if (fileNameFilePathDict != null && fileNameFilePathDict.Count > 0)
            {
               SequenceEditorTool seqTemplate = this._Editor.GetTool(typeof(SequenceEditorTool)) as SequenceEditorTool;

               foreach (KeyValuePair<string, Dictionary<string, string>> item in fileNameFilePathDict)
               {
                  AbbreviationToolbarContents abbToolCnt = new AbbreviationToolbarContents();
                  abbToolCnt.AbbreviationList = new ArrayList();
                  abbToolCnt.Editable = true;
                  // Toolbar name joins the folder and the library, such as "AA-HUB-MyLib"; the
                  // category rules below match against this name.
                  abbToolCnt.Name = item.Key.ToString() + "-" + libraryName;
                  abbToolCnt.Class = string.Empty;

                  foreach (KeyValuePair<string, string> kv in item.Value)
                  {
                     Abbreviation abb = new Abbreviation();

                     abb.MolType = item.Key.ToString() + "-" + libraryName;
                     abb.DisplayName = kv.Key.ToString();
                     abb.StarAtomName = string.Empty;
                     abb.PseudoAtomName = string.Empty;
                     // kv.Key is the display name and item.Key the folder, so this rebuilds the
                     // same "<folder>-<name>" key used when the records were read.
                     string key = item.Key + "-" + kv.Key;
                     if (fileNameCodeDict.ContainsKey(key))
                     {
                        abb.OneLetterDisplayName = fileNameCodeDict[key];
                     }
                     else
                     {
                        abb.OneLetterDisplayName = kv.Key.ToString();
                     }

                     // Takes the text before the first "-HUB", so "AA-HUB" gives class "AA".
                     abb.ClassName = item.Key.ToString().Substring(0, item.Key.IndexOf("-HUB"));
                     abb.IsQueryOnly = false;
                     abb.MolFile = kv.Value.ToString();
                     if (fileNameReleaseDateDict != null && fileNameReleaseDateDict.Count > 0)
                     {
                        string key1 = item.Key + "-" + kv.Key;
                        if (fileNameReleaseDateDict.ContainsKey(key1))
                           abb.TemplateDate = fileNameReleaseDateDict[key1];
                     }
                     abbToolCnt.AddNewAbbreviation(abb);
                     // Each abbreviation is also registered in the standard abbreviation content
                     // under the toolbar's name and its empty class.
                     StandardAbbreviations.AddAbbreviationToStandardAbbreviaitonContent(abb, abbToolCnt.Name, abbToolCnt.Class);
                  }

                  if (abbToolCnt != null)
                  {
                     int index = 0;
                     // A toolbar with the same name, such as one from an earlier download of the
                     // same library, receives the new abbreviations; otherwise the new toolbar is
                     // appended to the shared list.
                     if (this.CheckForExistingToolBar(abbToolCnt.Name, out index))
                     {
                        if (StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes[index] is AbbreviationToolbarContents)
                        {
                           AbbreviationToolbarContents abbrev = StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes[index] as AbbreviationToolbarContents;
                           if (abbrev != null)
                           {
                              for (int idx = 0; idx < abbToolCnt.AbbreviationList.Count; idx++)
                              {
                                 abbrev.AddNewAbbreviation(abbToolCnt.AbbreviationList[idx] as Abbreviation);
                              }
                           }
                        }
                     }
                     else
                     {
                        StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Add(abbToolCnt);
                     }

                     // Categories are assigned only on a full download. The substring tests run in
                     // order, so "AA-HUB-Lib" goes to amino acids and "DNA-HUB-Lib" to DNA. A name
                     // containing both "AA" and "RNA" goes to amino acids, and names matching none
                     // also default to amino acids. The library name is part of the tested string,
                     // so its text can change the outcome.
                     if (!isDownloadingNewTemplatesOnly)
                     {
                        //add toolbar to categories
                        if (abbToolCnt.Name.Contains("AA") || abbToolCnt.Name.Contains("dAA") || abbToolCnt.Name.Contains("LINKER"))
                        {
                           if (SequenceModeEx.CentralLibToolbarTypes.ContainsKey("Amino Acid Sequences"))
                           {
                              SequenceModeEx.CentralLibToolbarTypes["Amino Acid Sequences"].Add(abbToolCnt.Name);
                           }
                           else
                           {
                              SequenceModeEx.CentralLibToolbarTypes.Add("Amino Acid Sequences", new List<string> { abbToolCnt.Name });
                           }
                        }
                        else if (abbToolCnt.Name.Contains("DNA"))
                        {
                           if (SequenceModeEx.CentralLibToolbarTypes.ContainsKey("DNA Sequences"))
                           {
                              SequenceModeEx.CentralLibToolbarTypes["DNA Sequences"].Add(abbToolCnt.Name);
                           }
                           else
                           {
                              SequenceModeEx.CentralLibToolbarTypes.Add("DNA Sequences", new List<string> { abbToolCnt.Name });
                           }
                        }
                        else if (abbToolCnt.Name.Contains("RNA"))
                        {
                           if (SequenceModeEx.CentralLibToolbarTypes.ContainsKey("RNA Sequences"))
                           {
                              SequenceModeEx.CentralLibToolbarTypes["RNA Sequences"].Add(abbToolCnt.Name);
                           }
                           else
                           {
                              SequenceModeEx.CentralLibToolbarTypes.Add("RNA Sequences", new List<string> { abbToolCnt.Name });
                           }
                        }
                        else
                        {
                           if (SequenceModeEx.CentralLibToolbarTypes.ContainsKey("Amino Acid Sequences"))
                           {
                              SequenceModeEx.CentralLibToolbarTypes["Amino Acid Sequences"].Add(abbToolCnt.Name);
                           }
                           else
                           {
                              SequenceModeEx.CentralLibToolbarTypes.Add("Amino Acid Sequences", new List<string> { abbToolCnt.Name });
                           }
                        }

                     }
                  }
               }

               // The map may also hold categories from earlier runs, so the central library
               // toolbars are rebuilt whenever any category exists.
               if (SequenceModeEx.CentralLibToolbarTypes.Count > 0)
               {
                  seqTemplate.AddCentralLibraryToolbars();
               }
               // Marks the templates as changed and raises a Removed sequence event so that
               // listeners refresh their toolbars.
               this._Editor.SequenceTemplateModified = true;
               this._Editor.SetNeedRefresh();
               this._Editor.InvokeSequenceModified(SequenceTemplateEventArgs.SequenceModificationType.Removed);
            }

         }
         catch (Exception ex)
         {
            MessageBox.Show("An error occured while downloading templates from Centralized Library" + Environment.NewLine + ex.Message, "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }

         Application.DoEvents();

         return string.Empty;
      }

      /// <summary>
      /// Saves each link's last path segment into the template base folder, overwriting any file of
      /// that name. Links whose only "/" is the first character, and names that resolve outside the
      /// folder, are skipped.
      /// </summary>
      internal void ProcessConfigFilesResult(DrawProtocolResults configfilesResult, string userName, string password)
      {
         if (configfilesResult != null && configfilesResult.WebExportResults != null)
         {
            // create a temporary file name (full path) to save config File 
            String localExportFileName = string.Empty;
            string templateBasePath = Path.Combine(DrawUtil.ApplicationDataPathString + "Custom Sequence Templates");
            foreach (DictionaryEntry result in configfilesResult.WebExportResults)
            {
               string portName = (string)result.Key;
               foreach (string link in (string[])result.Value)
               {
                  if (link.LastIndexOf(@"/") > 0)
                  {
                     localExportFileName = Path.Combine(templateBasePath, link.Substring(link.LastIndexOf(@"/") + 1));
                     if (!IsInsideFolder(templateBasePath, localExportFileName))
                     {
                        continue;
                     }
                     WebClient webclient = new WebClient();
                     webclient.Credentials = new NetworkCredential(userName, password);
                     webclient.DownloadFile(link, localExportFileName);
                  }
               }
            }            
         }
      }


      /// <summary>
      /// A separator is appended to the base so that a sibling folder such as "Templates2" does not
      /// pass as inside "Templates". For example, "base\..\other\x" resolves outside and fails. The
      /// base path itself also fails, and the comparison ignores case.
      /// </summary>
      private static bool IsInsideFolder(string baseFolder, string path)
      {
         string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
         return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// Finds the first toolbar whose name matches exactly and returns its position in the shared
      /// list. If any list entry is not AbbreviationToolbarContents, the Cast throws, a message box
      /// is shown, and false is returned.
      /// </summary>
      private bool CheckForExistingToolBar(string toolbarName, out int index)
      {
         bool toolbarExists = false;
         index = 0;
         if (string.IsNullOrEmpty(toolbarName))
            return toolbarExists;
         if (StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes == null)
            return toolbarExists;
         if (StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Count <= 0)
            return toolbarExists;

         try
         {
            IEnumerable<AbbreviationToolbarContents> abbrevToolbarType = from AbbreviationToolbarContents abbToolCnt in StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Cast<AbbreviationToolbarContents>()
                                                                         where abbToolCnt != null && abbToolCnt.Name == toolbarName
                                                                         select abbToolCnt;

            if (abbrevToolbarType != null)
            {
               foreach (AbbreviationToolbarContents tool in abbrevToolbarType)
               {
                  index = StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.IndexOf(tool);
                  toolbarExists = true;
                  break;
               }
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show("An error occured while downloading templates from Centralized Library" + Environment.NewLine + ex.Message, "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }

         return toolbarExists;
      }

      /// <summary>
      /// Resets all downloaded templates. It empties the "Centralized Templates" folder but keeps
      /// the folder itself, removes toolbars whose names contain "HUB", clears the category map and
      /// deletes both user keys. It can then reopen the download and finally refreshes the sequence
      /// UI.
      /// </summary>
      internal void DeleteAndDownloadTemplates(bool downloadtemplates)
      {
         string templateBasePath = Path.Combine(DrawUtil.ApplicationDataPathString + "Custom Sequence Templates", "Centralized Templates");
         if (!string.IsNullOrEmpty(templateBasePath) && Directory.Exists(templateBasePath))
         {
            ClearFolder(templateBasePath);
         }

         // Iterates over a clone because removing items from the list being enumerated would
         // throw.
         foreach (object obj in (StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Clone() as ArrayList))
         {
            AbbreviationToolbarContents abbrevContents = obj as AbbreviationToolbarContents;
            if (abbrevContents != null && !string.IsNullOrEmpty(abbrevContents.Name) && abbrevContents.Name.Contains("HUB"))
            {
               StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Remove(obj);
            }
         }
         SequenceModeEx.CentralLibToolbarTypes.Clear();

         // With the timestamp gone, the next GetInputParameters call falls back to the default
         // threshold.
         if (!string.IsNullOrEmpty(DrawUtil.GetUserKey(TemplatesDownloadedTimeStamp)))
         {
            DrawUtil.DeleteUserKey(TemplatesDownloadedTimeStamp);
         }

         if(!string.IsNullOrEmpty(DrawUtil.GetUserKey(NumTemplatesKey)))
         {
            DrawUtil.DeleteUserKey(NumTemplatesKey);
         }


         this._Editor.IsTemplateDownloadFromHubChecked = false;
         // this is to signify if the library names are updated in the prefs. It will help to update the default library names in request pane.
         this._Editor.LibraryNamesUpdated = true;
         if (downloadtemplates)
         {
            this.DownloadTemplates();
         }
         // UpdateContents is marshalled onto the UI thread when this reset runs on a background
         // thread.
         if (this._Editor.SeqModeUI != null)
         {
            UpdateCentralLibraryResidueTypes();
            if (this._Editor.SeqModeUI.InvokeRequired)
            {
               this._Editor.SeqModeUI.Invoke((System.Windows.Forms.MethodInvoker)delegate
               {
                  this._Editor.SeqModeUI.UpdateContents(false);
               });
            }
            else
            {
               this._Editor.SeqModeUI.UpdateContents(false);
            }
         }
      }

      internal void UpdateCentralLibraryResidueTypes()
      {
         if (this._Editor.SeqModeUI != null)
         {
            this._Editor.SeqModeUI.UpdateCentralLibraryResidueTypes();
         }
      }

      /// <summary>
      /// Recursively deletes every file and subfolder but keeps FolderName itself. The custom
      /// dictionary file is deleted on every recursion level, not only once.
      /// </summary>
      private void ClearFolder(string FolderName)
      {
         try
         {
            DirectoryInfo dir = new DirectoryInfo(FolderName);

            foreach (FileInfo fi in dir.GetFiles())
            {
               fi.Delete();
            }

            foreach (DirectoryInfo di in dir.GetDirectories())
            {
               ClearFolder(di.FullName);
               di.Delete();
            }

            if (File.Exists(CustomDictionaryFilename))
            {
               File.Delete(CustomDictionaryFilename);
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }


      /// <summary>
      /// Does nothing unless centralized libraries are enabled and a library name is set. With
      /// stored credentials it opens the progress dialog directly; otherwise it opens the other
      /// download dialog. Either way the editor is marked as having downloaded once the dialog
      /// closes.
      /// </summary>
      private void DownloadTemplates()
      {
         if (this._Editor.prefs.SupportCentralizedLibrary)
         {
            if (!string.IsNullOrEmpty(this._Editor.prefs.SCSRHubLibraryName))
            {
               string serverName = DrawUtil.GetUserKey("PipelinePilot.CentralLibrary.Endpoint.URL", "http://localhost:9944");
               string userName = DrawUtil.DecryptUserName(DrawUtil.GetUserKey("PipelinePilot.Endpoint.username", string.Empty));
               string password = DrawUtil.DecryptPassword(DrawUtil.GetUserKey("PipelinePilot.Endpoint.pass", string.Empty));
               // Convert.ToBoolean throws FormatException if the stored value is not "true" or
               // "false".
               Boolean useWinLogin = Convert.ToBoolean(DrawUtil.GetUserKey("PipelinePilot.UseWinLogin", "false"));

               if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
               {
                  //if the user name and password is valid then download templates                  
                  DownloadTemplatesFromHubProgress hubDownloadDlg = new DownloadTemplatesFromHubProgress();
                  hubDownloadDlg.Editor = this._Editor;
                  hubDownloadDlg.ServerName = serverName;
                  hubDownloadDlg.UserName = userName;
                  hubDownloadDlg.Password = password;
                  hubDownloadDlg.UseWinLogin = useWinLogin;
                  hubDownloadDlg.ShowBorder = true;
                  hubDownloadDlg.ShowDialog();
               }
               else
               {
                  //To download the templates from hub library 
                  DownloadTemplatesDialog hubDownloadDlg = new DownloadTemplatesDialog();
                  hubDownloadDlg.Editor = this._Editor;
                  hubDownloadDlg.ShowDialog();
               }

               this._Editor.IsTemplateDownloadFromHubChecked = true;
            }
         }
      }

      /// <summary>
      /// Follows the same pattern as ProcessTimeStamp: the last ".txt" link wins and is saved to a
      /// fixed temp path. Here the file is summarized by ProcessTxtFile, and templatesCount stays 0
      /// when nothing was downloaded.
      /// </summary>
      internal void ProcessListMonomerResult(DrawProtocolResults listMonomeResults, string userName, string password, out int templatesCount)
      {
         // create a temporary file name (full path) to save SDF File 
         String localExportFileName = string.Empty;
         templatesCount = 0;
         if (listMonomeResults != null && listMonomeResults.WebExportResults != null)
         {
            foreach (DictionaryEntry result in listMonomeResults.WebExportResults)
            {
               string portName = (string)result.Key;
               foreach (string link in (string[])result.Value)
               {
                  if (link.LastIndexOf(".txt") > 0)
                  {
                     WebClient webclient = new WebClient();
                     localExportFileName = Path.GetTempPath() + "Draw_Temp_TxtFile.txt";
                     webclient.Credentials = new NetworkCredential(userName, password);
                     webclient.DownloadFile(link, localExportFileName);
                  }
               }
            }

            if (File.Exists(localExportFileName))
            {
               templatesCount = ProcessTxtFile(localExportFileName);

            }
         }
      }

      /// <summary>
      /// Writes only when the category map has entries, so an empty map leaves the previous file in
      /// place. StreamWriter replaces the existing file contents.
      /// </summary>
      public void SaveAbbreviationToolbarInfo()
      {
         if (SequenceModeEx.CentralLibToolbarTypes.Count > 0)
         {
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, List<string>>));
            TextWriter textWriter = new StreamWriter(DownloadTemplatesHelper.CustomDictionaryFilename);
            serializer.Serialize(textWriter, SequenceModeEx.CentralLibToolbarTypes);
            textWriter.Close();
         }
      }

      /// <summary>
      /// Parses a tab-separated library list and sums "Num Monomers" for template libraries named
      /// in the comma-separated prefs. Rows with more than six fields make Rows.Add throw, and
      /// CopyToDataTable throws InvalidOperationException when no row has type SCSR_TEMPLATES.
      /// </summary>
      private int ProcessTxtFile(string tempfileName)
      {
         int templatesCount = 0;
         DataTable myDataTable = new DataTable();
         myDataTable.Columns.Add("Library Name");
         myDataTable.Columns.Add("Library Type");
         myDataTable.Columns.Add("Library Description");
         myDataTable.Columns.Add("Num Monomers");
         myDataTable.Columns.Add("Date Created");
         myDataTable.Columns.Add("Date Last Updated");
         File.ReadAllLines(tempfileName).ToList().ForEach(line => myDataTable.Rows.Add(line.Split('\t')));
         myDataTable.Rows.RemoveAt(0);//Remove Header Row
         myDataTable = myDataTable.Select("[Library Type] = 'SCSR_TEMPLATES'").CopyToDataTable();//Select Template library type 
         // Matching is exact, so a space after a comma in the pref value keeps that library from
         // matching. For prefs "A,B" with rows of 10 and 5 monomers, the result is 15.
         var libArray = _Editor.prefs.SCSRHubLibraryName.Split(',').ToList();
         if (libArray.Count > 0 && !string.IsNullOrEmpty(libArray[0]))
         {
            foreach (DataRow dr in myDataTable.Rows)
            {
               if (libArray.Contains(dr["Library Name"].ToString()))
               {
                  // Convert.ToInt16 limits each row's value to 32767 and throws on non-numeric
                  // text.
                  templatesCount = templatesCount + Convert.ToInt16(dr["Num Monomers"].ToString());
               }
            }
         }
         return templatesCount;
      }
   }
}
