using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.InteropServices;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.Framework.SDK
{
    #region "File"

	/// <summary>
	/// File has a collection of methods for file management.
	/// </summary>
    internal static class FileInformation
    {
        internal enum IconSize
        {
            Large,
            Small
        }

        internal enum FolderType
        {
            Open,
            Closed
        }

        /// <summary>
		/// Retrieve a string containing the path and name of the file without its extension e.g. "c:\temp\file"
		/// </summary>
		/// <param name="filename"></param>
		/// <returns>string</returns>
		internal static string GetBaseFilenameAndPath(string filename)
		{
			// An empty name returns empty here because FileInfo rejects an empty path. A null name
			// throws rather than returning empty.
			if (filename.Length == 0)
			{
				return string.Empty;
			}

			FileInfo fiFile = new FileInfo(filename);
			// This cuts only the last extension. For example, "c:\temp\archive.tar.gz" gives
			// "c:\temp\archive.tar", and a relative name comes back as a full path from the
			// current directory.
			return fiFile.FullName.Substring(0, (fiFile.FullName.Length-fiFile.Extension.Length));
		}

		/// <summary>
		/// Retrieve a string containing the just name of the file without its extension e.g. "file"
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		internal static string GetBaseFilename(string filename)
		{
			if (filename.Length == 0)
			{
				return string.Empty;
			}

			FileInfo fiFile = new FileInfo(filename);
			// This works like the method above but without the folder. For example,
			// "c:\temp\file.txt" gives "file".
			return fiFile.Name.Substring(0, (fiFile.Name.Length-fiFile.Extension.Length));
		}

		/// <summary>
		/// Retreive a string containing the file's extension.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		internal static string GetExtension(string filename)
		{
			if (filename.Length == 0)
			{
				return string.Empty;
			}

            FileInfo fiFile = new FileInfo(filename);
            // The result includes the leading dot, as in ".txt". A name without an extension
            // returns empty.
            return fiFile.Extension;
		}

		/// <summary>
		/// Retrieve the filename without the path
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		internal static string GetFilename(string filename)
		{
			if (filename.Length == 0)
			{
				return string.Empty;
			}

            FileInfo fiFile = new FileInfo(filename);
            return fiFile.Name;
		}

		/// <summary>
		/// Retreive the path without the file.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		internal static string GetPath(string filename)
		{
			if (filename.Length == 0)
			{
				return string.Empty;
			}

			FileInfo fiFile = new FileInfo(filename);
			// DirectoryName is null for a root such as "c:\", so callers can get null as well as
			// empty.
			return fiFile.DirectoryName;
		}

		/// <summary>
		/// Check if the given file exists.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		internal static bool FileExists(string filename)
		{
			bool iRetVal = false;

			// An invalid path is logged and reported as false, the same as a file that does not
			// exist.
			try
			{
				FileInfo fiFile = new FileInfo(filename);
				iRetVal = fiFile.Exists;
			}
			catch (Exception e)
			{
				EventManager.LogException(e);
			}
			return iRetVal;
		}

		/// <summary>
		/// Delete a given file and returnes True on success.
		/// If the function returns False use errorMessage for an explanation.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="errorMessage"></param>
		/// <returns>bool</returns>
		internal static bool DeleteFile(string filename, out string errorMessage)
		{
			bool iRetVal = false;
			errorMessage = string.Empty;
			try
			{
				FileInfo fiFile = new FileInfo(filename);
				// A missing file is not an error, so deleting something that is already gone still
				// returns true.
				if (fiFile.Exists)
				{
					fiFile.Delete();
				}

				iRetVal = true;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
				errorMessage = ex.Message;
			}
			return iRetVal;
		}


		/// <summary>
		/// Copy a given file and returns True on success.
		/// If the function returns False use errorMessage for an explaination.
		/// </summary>
		/// <param name="srcFilename"></param>
		/// <param name="dstFilename"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
        internal static bool CopyFile(string srcFilename, string dstFilename, out string errorMessage)
        {
            bool iRetVal = false;
            errorMessage = string.Empty;
            try
            {
                // The true argument overwrites an existing destination without asking.
                System.IO.File.Copy(srcFilename, dstFilename, true);
                iRetVal = true;
            }
            catch (Exception ex)
            {
                EventManager.LogException(ex);
                errorMessage = ex.Message;
            }
            return iRetVal;
        }

        /// <summary>
		/// Return the file size of a given file, or 0 on error.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		internal static long GetFileSize(string filename)
		{
			long iRetVal = 0;

			try
			{
				FileInfo fiFile = new FileInfo(filename);
				iRetVal = fiFile.Length;
			}
			catch (Exception e)
			{
				EventManager.LogException(e);
			}
			return iRetVal;
		}

		/// <summary>
		/// Retrieve a temporary file
		/// </summary>
		/// <returns></returns>
		internal static string GetTemporaryFilename()
		{
			return GetTemporaryFilename(string.Empty);
		}

		/// <summary>
		/// Retrieve a temporary filename with a given extension.
		/// </summary>
		/// <param name="extension"></param>
		/// <returns></returns>
		internal static string GetTemporaryFilename(string extension)
		{
			string iRetVal = string.Empty;

			try
			{
				// GetTempFileName creates a zero-byte file with a unique name. Renaming that file
				// keeps the name reserved while the extension is added.
				string sTempFileName = System.IO.Path.GetTempFileName();

				if (extension.Length > 0)
				{
					// The extension is appended and must include its dot. For example,
					// "tmp1A2B.tmp" plus ".csv" gives "tmp1A2B.tmp.csv".
					iRetVal = sTempFileName + extension;
					System.IO.File.Move(sTempFileName,iRetVal);
				}
				else
				{
					iRetVal = sTempFileName;
				}

				// The placeholder is removed, so only a name is returned and the caller must
				// create the file.
				System.IO.File.Delete(iRetVal);
			}
			catch (Exception e)
			{
				EventManager.LogException(e);
			}
			return iRetVal;
		}

		/// <summary>
		/// Will suggest a filename that is available.
		/// </summary>
		/// <param name="filename">The original filename.</param>
		/// <returns></returns>
		internal static string SuggestUnusedFilename(string filename)
		{
			int iCount = 2;
			string iRetVal = filename;

			// Each suffix is built from the original name, so names go "report 2.txt", "report
			// 3.txt" and so on, never "report 2 3.txt". This also relies on FileExists returning
			// false on error, or the loop would not end.
			while (FileInformation.FileExists(iRetVal))
			{
				iRetVal = string.Format("{0} {1}{2}",
					FileInformation.GetBaseFilenameAndPath(filename),
					iCount ++,
					FileInformation.GetExtension(filename));
			}
			return iRetVal;
		}

		/// <summary>
		/// Retrieves an icon for any filename (can be fake) with a given size.
		/// If linkOverlay is true the a small overlay of a link will be apply on the icon.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="size"></param>
		/// <param name="linkOverlay"></param>
		/// <returns></returns>
        internal static System.Drawing.Icon GetFileIcon(string name, FileInformation.IconSize size, bool linkOverlay)
		{
			Shell32.SHFILEINFO shFi = new Shell32.SHFILEINFO();
			// USEFILEATTRIBUTES makes the shell pick the icon by extension alone, so the file need
			// not exist.
			uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

			if (linkOverlay)
				flags += Shell32.SHGFI_LINKOVERLAY;

			if (FileInformation.IconSize.Small == size)
				flags = flags + Shell32.SHGFI_SMALLICON;
			else
				flags = flags + Shell32.SHGFI_LARGEICON;

			// The size argument must be the real struct size, or the shell call will not fill
			// shFi.
			Shell32.SHGetFileInfo(name, Shell32.FILE_ATTRIBUTE_NORMAL, ref shFi, 
				(uint) Marshal.SizeOf(shFi), flags);

			// Copy (clone) the returned icon to a new object, thus allowing us to clean-up properly
			System.Drawing.Icon icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(shFi.hIcon).Clone();
			User32.DestroyIcon(shFi.hIcon);  // Cleanup
			return icon;
		}

		/// <summary>
		/// Return an Icon for a series of folders.
		/// </summary>
		/// <param name="size"></param>
		/// <param name="folderType"></param>
		/// <returns></returns>
        internal static System.Drawing.Icon GetFolderIcon(FileInformation.IconSize size, FileInformation.FolderType folderType)
		{
			// Not open
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

			// Without OPENICON the shell returns the closed-folder icon.
			if (folderType == FolderType.Open)
				flags += Shell32.SHGFI_OPENICON;

			if (FileInformation.IconSize.Small == size)
				flags = flags + Shell32.SHGFI_SMALLICON;
			else
				flags = flags + Shell32.SHGFI_LARGEICON;

			Shell32.SHFILEINFO shFi = new Shell32.SHFILEINFO();

			// A null path with the directory attribute asks the shell for the generic folder icon,
			// not the icon of any real folder.
			Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref shFi, 
				(uint) Marshal.SizeOf(shFi), flags);

			// Now load the icon, clone it, then dispose it
			// Now get the icon
			System.Drawing.Icon iconShell = System.Drawing.Icon.FromHandle(shFi.hIcon);

			// Copy (clone) the returned icon to a new object, thus allowing us to clean-up properly
			System.Drawing.Icon icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(shFi.hIcon).Clone();
			User32.DestroyIcon(shFi.hIcon);		// Cleanup

			return icon;
		}

		/// <summary>
		/// Return the entire text file as one long string, or empty.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="errorMessage">Any error that has occurred.</param>
		/// <returns></returns>
		internal static string ReadFileToString(string fileName, out string errorMessage)
		{
			string iRetVal = string.Empty;
			errorMessage = string.Empty;

			try
			{
				StreamReader sReader = new StreamReader(fileName);
				while(!sReader.EndOfStream)
				{
					// ReadLine strips line breaks, so lines are joined with no separator. For
					// example, "a\r\nb" reads as "ab".
					iRetVal += sReader.ReadLine();
				}
				sReader.Close();
			}
			catch(Exception ex)
			{
				// On failure, unlike the other helpers here, the error is not logged; it is only
				// returned in errorMessage.
				errorMessage = ex.Message;
				iRetVal = string.Empty;
			}
			return iRetVal;
		}

		/// <summary>
		/// Save the given string to a file location.
		/// </summary>
		/// <param name="textString">The text to save.</param>
		/// <param name="fileName">The filename to save to.</param>
		/// <param name="errorMessage">Any error that has occurrect.</param>
		/// <returns></returns>
		internal static bool SaveStringToFile(string textString, string fileName, out string errorMessage)
		{
			bool iRetVal = true;

			try
			{
				FileInfo fiFile = new FileInfo(fileName);
				// The missing folder chain is created first, so a new path can be written in one
				// call.
				if (!fiFile.Directory.Exists)
				{
					fiFile.Directory.Create();
				}

				// The false argument overwrites the whole file instead of appending to it.
				StreamWriter sWriter = new StreamWriter(fileName, false);
				sWriter.Write(textString);
				sWriter.Flush();
				sWriter.Close();
				errorMessage = "";
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				EventManager.LogException(ex);
				iRetVal = false;
			}

			return iRetVal;
		}

		/// <summary>
		/// This checks by really opening the file. The missing folder and an empty file are left
		/// behind if they were not there before.
		/// </summary>
		internal static bool HasAccessToWrite(string filename)
		{
			bool iRetVal = false;

			try
			{
				// ensure the directory exists
				FileInfo fiFile = new FileInfo(filename);
				if (!fiFile.Directory.Exists)
				{
					fiFile.Directory.Create();
				}

				// try to open a file stream
				FileStream fileStream = System.IO.File.OpenWrite(filename);
				fileStream.Close();
				fileStream.Dispose();

				iRetVal = true;
			}
			catch
			{
				// Every failure counts as no access, including a bad path.
				iRetVal = false;
			}

			return iRetVal;
		}


		/// <summary>
		/// Grant access to a file for all users.
		/// </summary>
		/// <param name="filename">The filename</param>
		/// <returns></returns>
		internal static bool GrantAccessToAllUsers(string filename)
		{
			bool iRetVal = false;

			try
			{
				System.Security.AccessControl.FileSecurity fsFile = System.IO.File.GetAccessControl(filename);
				// "users" is an account name that Windows resolves. The rule adds FullControl and
				// keeps the existing rules.
				fsFile.AddAccessRule(new
					System.Security.AccessControl.FileSystemAccessRule("users",
					System.Security.AccessControl.FileSystemRights.FullControl,
					System.Security.AccessControl.AccessControlType.Allow));

				// The changed rules take effect only once they are written back here.
				System.IO.File.SetAccessControl(filename,fsFile);
				iRetVal = true;
			}
			catch(Exception ex)
			{
				EventManager.LogException(ex);
			}

			return iRetVal;
		}

	}
    #endregion

}
