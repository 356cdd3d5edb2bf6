/*
 * Writes each command as a numbered "N;text" line to a log file and rolls that file over by size
 * into numbered backups. The constructor empties or creates the directory and opens the base file.
 * AddCommand adds each command's length to a byte counter; when the counter reaches the
 * MaxFileSize setting, RollOverSize closes the writer, renames the file to the next backup number,
 * deletes the backup five numbers back and reopens the base name. File errors are logged through
 * log4net instead of being thrown to the caller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Bravorio.Communication.CommService.Properties;
using log4net;

namespace Bravorio.Communication.CommService {
   public class CommandLogger {
      private const int cMaxSizeRollBackups = 5;

      private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Static, so all instances share one running entry number, and each constructor sets it back
      /// to 1.
      /// </summary>
      private static long sLogEntry;
      private string mFileName;
      private string mBaseFileName;
      /// <summary>
      /// Starts at 1 and only grows: the first rollover writes backup ".2", and each later one
      /// writes the next number.
      /// </summary>
      private int mCurSizeRollBackups = 1;
      private bool mStaticLogFileName = true;
      private StreamWriter mStreamWriter;
      private long mByteCounter;
      private bool mAppendToFile;

      public CommandLogger(string filePath, bool append) {
         // Every file already in the directory is deleted; if one delete throws, the loop stops
         // and the remaining files stay.
         sLogEntry = 1;
         if (!Directory.Exists(filePath)) {
            Directory.CreateDirectory(filePath);
         } else {
            string[] files = Directory.GetFiles(filePath);
            try {
               foreach (string file in files) {
                  File.Delete(file);
               }
            } catch { }

         }
         mFileName = Path.Combine(filePath, Settings.Default.LogFileName);
         mBaseFileName = mFileName;
         SafeOpenFile(mFileName, append);
      }

      public void StopCmdLogger() {
         if (mStreamWriter != null) {
            mStreamWriter.Close();
         }
      }

      public void AddCommand(byte[] stream) {
         try {
            AdjustFileBeforeAppend(stream);
            // the file that failed to open is not written until the next rollover opens it
            if (mStreamWriter != null) {
               // The text is decoded as ASCII, so bytes above 127 appear as '?'.
               mStreamWriter.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0};{1}", sLogEntry, Encoding.ASCII.GetString(stream)));
            }
            // The number advances even when nothing is written, so numbering stays tied to the
            // commands received.
            sLogEntry += 1;
         } catch (IOException) {
            if (sLog.IsErrorEnabled) {
               sLog.ErrorFormat("Exception when logging command: '{0}'", Encoding.ASCII.GetString(stream));
            }
         }
      }

      /// <summary>
      /// Counts only the command bytes, not the "N;" prefix or the line ending, so a file ends
      /// somewhat larger than MaxFileSize. The check runs before the write, so the command that
      /// reaches the limit starts the new file and the counter restarts at its length.
      /// </summary>
      private void AdjustFileBeforeAppend(byte[] stream) {
         mByteCounter += stream.Length;
         if (mByteCounter >= Settings.Default.MaxFileSize) {
            RollOverSize();
            mByteCounter = stream.Length;
         }
      }

      private void RollOverSize() {
         if (mStreamWriter != null) {
            mStreamWriter.Close();
         }
         RollOverRenameFiles(mFileName);
         SafeOpenFile(mBaseFileName, false);
      }

      /// <summary>
      /// Worked trace: rollovers with counters 1 through 4 create ".2" to ".5". At counter 5,
      /// fromIndex is 0 + 1 = 1, so ".1" is deleted if present and the file moves to ".6". At
      /// counter 6, ".2" is deleted and the file moves to ".7". The logger therefore keeps at most
      /// five backups, which always carry the highest numbers.
      /// </summary>
      private void RollOverRenameFiles(string baseFileName) {
         if (mCurSizeRollBackups >= cMaxSizeRollBackups) {
            int fromIndex = mCurSizeRollBackups - cMaxSizeRollBackups;
            if (mStaticLogFileName) {
               fromIndex++;
            }

            string target = baseFileName;
            if (!mStaticLogFileName) {
               int extensionIndex = target.LastIndexOf(".");
               if (extensionIndex >= 0) {
                  target = target.Substring(0, extensionIndex);
               }
            }
            DeleteFile(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", target, fromIndex));
         }

         if (mStaticLogFileName) {
            mCurSizeRollBackups++;
            RollFile(baseFileName, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", baseFileName, mCurSizeRollBackups));
         }
      }

      /// <summary>
      /// Deletes an existing target first, since File.Move throws when the destination exists. A
      /// failed move is logged, and the base file then stays in place for the next open.
      /// </summary>
      private static void RollFile(string fromFile, string toFile) {
         if (File.Exists(fromFile)) {
            DeleteFile(toFile);
            try {
               File.Move(fromFile, toFile);
            } catch {
               if (sLog.IsErrorEnabled) {
                  sLog.ErrorFormat("Exception while rolling file '{0}' -> '{1}'", fromFile, toFile);
               }
            }
         } else {
            if (sLog.IsWarnEnabled) {
               sLog.WarnFormat("RollingFileAppender: Cannot RollFile '{0}' -> '{1}'. Source does not exist", fromFile, toFile);
            }
         }
      }

      private static void DeleteFile(string fileName) {
         if (File.Exists(fileName)) {
            // We may not have permission to delete the file, or the file may be locked
            string currentFileName = fileName;
            // The tick count makes the temporary name unique, so a leftover ".DeletePending" file
            // from an earlier attempt does not block the rename.
            string fileToDelete = fileName + "." + Environment.TickCount + ".DeletePending";
            // Attempt to move file to temporary name then delete it
             try {
                File.Move(fileName, fileToDelete);
                currentFileName = fileToDelete;
             } catch {
                if (sLog.IsDebugEnabled) {
                  sLog.DebugFormat("RollingFileAppender: Exception while moving file to be deleted '{0}' -> '{1}'", fileName, fileToDelete);
                }
             }

             // Try to delete the file (either the original or the moved file)
             try {
                File.Delete(currentFileName);
             } catch {
                // Errors are logged only when the original file stayed in place; a renamed file
                // left behind no longer blocks the backup name.
                if (currentFileName == fileName) {
                   if (sLog.IsErrorEnabled) {
                      sLog.ErrorFormat("Exception while deleting file '{0}'", currentFileName);
                   }
                } else {
                   if (sLog.IsDebugEnabled) {
                      sLog.DebugFormat("RollingFileAppender: Exception while deleting temp file '{0}'", currentFileName);
                   }
                }
             }
         }
      }

      /// <summary>
      /// If opening fails, mStreamWriter is left null, so AddCommand skips writing until a later
      /// rollover reopens the file.
      /// </summary>
      private void SafeOpenFile(string fileName, bool append) {
         try {
            OpenFile(fileName, append);
         } catch {
            if (sLog.IsErrorEnabled) {
               sLog.ErrorFormat("Openfile({0},{1}) call failed.", fileName, append);
            }
         }
      }

      protected void OpenFile(string fileName, bool append) {
         // Replaces any open writer before creating the new one, so only one handle is held on the
         // log file at a time.
         lock (this) {
            if (mStreamWriter != null) {
               mStreamWriter.Close();
               mStreamWriter.Dispose();
               mStreamWriter = null;
            }
            mFileName = fileName;
            mAppendToFile = append;

            mStreamWriter = new StreamWriter(mFileName);

            // Flushes after every line, so entries reach the disk even if the service stops
            // without StopCmdLogger.
            mStreamWriter.AutoFlush = true;
         }
      }
   }
}
