using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TORSATRA.Framework.SDK
{
	/// <summary>
	/// Win32 shell interop. Struct field order and sizes must match the native layouts exactly,
	/// because they are marshalled by position.
	/// </summary>
	internal class Shell32
	{
		#region Constants

		internal const int MAX_PATH			= 256;

		internal const uint BIF_RETURNONLYFSDIRS	    = 0x0001;
		internal const uint BIF_DONTGOBELOWDOMAIN     = 0x0002;
		internal const uint BIF_STATUSTEXT            = 0x0004;
		internal const uint BIF_RETURNFSANCESTORS     = 0x0008;
		internal const uint BIF_EDITBOX               = 0x0010;
		internal const uint BIF_VALIDATE              = 0x0020;
		internal const uint BIF_NEWDIALOGSTYLE        = 0x0040;
		/// <summary>
		/// Composite flag: BIF_NEWDIALOGSTYLE together with BIF_EDITBOX.
		/// </summary>
		internal const uint BIF_USENEWUI              = (BIF_NEWDIALOGSTYLE | BIF_EDITBOX);
		internal const uint BIF_BROWSEINCLUDEURLS     = 0x0080;
		internal const uint BIF_BROWSEFORCOMPUTER     = 0x1000;
		internal const uint BIF_BROWSEFORPRINTER      = 0x2000;
		internal const uint BIF_BROWSEINCLUDEFILES    = 0x4000;
		internal const uint BIF_SHAREABLE	            = 0x8000;

		internal const uint SHGFI_ICON                = 0x000000100;      // get icon
		internal const uint SHGFI_DISPLAYNAME         = 0x000000200;      // get display name
		internal const uint SHGFI_TYPENAME            = 0x000000400;      // get type name
		internal const uint SHGFI_ATTRIBUTES          = 0x000000800;      // get attributes
		internal const uint SHGFI_ICONLOCATION        = 0x000001000;      // get icon location
		internal const uint SHGFI_EXETYPE             = 0x000002000;      // return exe type
		internal const uint SHGFI_SYSICONINDEX        = 0x000004000;      // get system icon index
		internal const uint SHGFI_LINKOVERLAY         = 0x000008000;      // put a link overlay on icon
		internal const uint SHGFI_SELECTED            = 0x000010000;      // show icon in selected state
		internal const uint SHGFI_ATTR_SPECIFIED      = 0x000020000;      // get only specified attributes
		/// <summary>
		/// Zero, so it cannot be tested with a bitwise AND. A large icon is what you get whenever
		/// SHGFI_SMALLICON is not set.
		/// </summary>
		internal const uint SHGFI_LARGEICON           = 0x000000000;      // get large icon
		internal const uint SHGFI_SMALLICON           = 0x000000001;      // get small icon
		internal const uint SHGFI_OPENICON            = 0x000000002;      // get open icon
		internal const uint SHGFI_SHELLICONSIZE       = 0x000000004;      // get shell size icon
		internal const uint SHGFI_PIDL                = 0x000000008;      // pszPath is a pidl
		internal const uint SHGFI_USEFILEATTRIBUTES   = 0x000000010;      // use passed dwFileAttribute
		internal const uint SHGFI_ADDOVERLAYS         = 0x000000020;      // apply the appropriate overlays
		internal const uint SHGFI_OVERLAYINDEX        = 0x000000040;      // Get the index of the overlay and put it in the iIcon member

		internal const uint FILE_ATTRIBUTE_DIRECTORY  = 0x00000010;
		internal const uint FILE_ATTRIBUTE_NORMAL     = 0x00000080;

		#endregion

		#region Structures

		/// <summary>
		/// With CharSet.Auto the Unicode form of the shell types is used on NT-based Windows, so
		/// lpszTitle is marshalled as a wide string.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		internal struct BROWSEINFO
		{
			internal IntPtr hwndOwner;
			internal IntPtr pidlRoot;
			/// <summary>
			/// This must point to a caller-allocated buffer that receives the selected item's
			/// display name.
			/// </summary>
			internal IntPtr pszDisplayName;
			[MarshalAs(UnmanagedType.LPTStr)] internal string lpszTitle;
			internal uint ulFlags;
			internal IntPtr lpfn;
			internal int lParam;
			internal IntPtr iImage;
		}

		// SHGetFileInfo Struct
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		internal struct SHFILEINFO
		{
			internal const int NAMESIZE = 80;
			internal IntPtr hIcon;
			internal int    iIcon;
			internal uint   dwAttributes;
			/// <summary>
			/// The fixed sizes are inline character arrays in the native struct. Changing them
			/// shifts szTypeName and breaks the layout.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			internal string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			internal string szTypeName;
		};  

		[StructLayout(LayoutKind.Sequential)]
		internal struct ITEMIDLIST 
		{
			internal SHITEMID mkid;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct SHITEMID 
		{ 
			internal ushort cb;
			[MarshalAs(UnmanagedType.LPArray)]
			internal byte[] abID; 
		}

		#endregion

		[DllImport("Shell32.dll", CharSet=CharSet.Auto)]
		internal static extern IntPtr SHGetFileInfo(
			string pszPath,                     // name of the file to retrieve information
			uint dwFileAttributes,              // file attributes
			ref SHFILEINFO psfi,                // file properties
			uint cbFileInfo,                    // size of structure for returned information
			uint uFlags                         // system information or system icon index
			);

		/// <summary>
		/// No CharSet is given, so the default ANSI marshalling applies to the path buffer.
		/// </summary>
		[DllImport("Shell32.dll" )]
		private static extern bool SHGetSpecialFolderPath(
			IntPtr hwndOwner,      //handle to owner window
			StringBuilder lpszPath,//folder path buffer
			int nFolder,           //CSIDL of folder
			bool fCreate           //create if it doesn't exist?
			);

		#region Methods

		/// <summary>
		/// Returns the path of the shared documents folder.
		/// </summary>
		internal static string GetSharedDocumentsFolder()
		{
			// The API takes no buffer length and writes up to the Win32 limit of 260 characters,
			// so the capacity must be at least that.
			StringBuilder path = new StringBuilder(260);
			// The boolean return value is not checked, and fCreate is false, so the folder is not
			// created if it does not exist.
			SHGetSpecialFolderPath(IntPtr.Zero, path,
				(int)TORSATRA.Framework.SDK.FileSystem.SpecialFolders.CSIDL.CSIDL_COMMON_DOCUMENTS, 
				false);
			return path.ToString();
		}

		#endregion
	}

	namespace FileSystem.SpecialFolders
	{
		internal enum CSIDL
		{
			CSIDL_COMMON_DOCUMENTS = 0x2E
		}
	}

	internal static class User32
	{
		[DllImport("User32.dll")]
		internal static extern bool DestroyIcon(IntPtr hIcon);
	}
}
