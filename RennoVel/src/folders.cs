/*
 * Finds an Outlook folder by walking a path, split on Path.DirectorySeparatorChar, down from a
 * root folder and matching each segment to a child's Name. It returns null if any segment has no
 * match or any call throws.
 */
using System;
using System.IO;

using Microsoft.Office.Interop.Outlook;


namespace RennoVel {
	/// <summary>
	/// FolderPath
	/// </summary>
	public class Folders {
		public static MAPIFolder GetFolder(MAPIFolder root, string folderPath) {
			MAPIFolder result = root;
			char sep = Path.DirectorySeparatorChar;
			try {
				// A leading double backslash is dropped, and the first segment is skipped because
				// root stands for it. For example, "\\Box\Inbox\Sub" splits into Box, Inbox and
				// Sub, and only Inbox and then Sub are looked up. A path with a single segment
				// returns root itself.
				if (folderPath.StartsWith("\\\\")) {
					folderPath = folderPath.Remove(0, 2);
				}
				String[] folders = folderPath.Split(sep);
				for (int i = 1; i < folders.Length; i++) {
					Microsoft.Office.Interop.Outlook.Folders subFolders = null;
					MAPIFolder parent = result;
					result = null;
					try {
						subFolders = parent.Folders;
						if (subFolders != null) {
							foreach (Folder item in subFolders) {
								// Non-matching children are released. A segment with no match
								// leaves result null, and the path is not found.
								if (item.Name == folders[i]) {
									result = item;
									break;
								} else {
									if (System.Runtime.InteropServices.Marshal.IsComObject(item)) System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
								}
							}
						}
					}
					finally {
						// The Folders collection is released whether or not a match was found.
						if (subFolders != null) {
							if (System.Runtime.InteropServices.Marshal.IsComObject(subFolders)) System.Runtime.InteropServices.Marshal.ReleaseComObject(subFolders);
						}
					}
					if (result == null) {
						return null;
					}
				}
				return result;
			}
			catch {
			}
			return null;
		}
	}
}
