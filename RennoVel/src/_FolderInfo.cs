/*
 * Holds a folder's display name, path and entry ID copied out of an Outlook MAPIFolder, so the
 * values can be used without keeping that object. Each instance gets its own Guid when created,
 * and identity rests on that Guid alone. The equality operators, Equals and GetHashCode all
 * compare only Id. The copy constructor and Clone carry the Id over along with copies of the
 * strings. So two instances built separately from the same folder are unequal, but a copy equals
 * its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using Microsoft.Office.Interop.Outlook;

namespace RennoVel {
	/// <summary>
	/// FolderInfo
	/// </summary>
	public class _FolderInfo : ICloneable {

		public Guid Id { get; internal set; }
		/// <summary>
		/// Display name of an account for folder
		/// </summary>
		public string DisplayName { get; set; }
		/// <summary>
		/// Folder path including delimiter from root
		/// </summary>
		public string FolderPath { get; set; }
		/// <summary>
		/// Outlook Entry ID
		/// </summary>
		public string EntryID { get; set; }

		public _FolderInfo() {
			Id = Guid.NewGuid();
			DisplayName = null;
			FolderPath = null;
			EntryID = null;
		}
		/// <summary>
		/// A null folder still gets a fresh Id, with every other field left null.
		/// </summary>
		public _FolderInfo(MAPIFolder mapi_folder) {
			Id = Guid.NewGuid();
			DisplayName = mapi_folder == null ? null : string.Copy(mapi_folder.Name);
			FolderPath = mapi_folder == null ? null : string.Copy(mapi_folder.FolderPath);
			EntryID = mapi_folder == null ? null : string.Copy(mapi_folder.EntryID);
		}
		/// <summary>
		/// Keeps the source Id, so the copy compares equal to src.
		/// </summary>
		public _FolderInfo(_FolderInfo src) {
			Id = src.Id;
			DisplayName = src.DisplayName == null ? null : string.Copy(src.DisplayName);
			FolderPath = src.FolderPath == null ? null : string.Copy(src.FolderPath);
			EntryID = src.EntryID == null ? null : string.Copy(src.EntryID);
		}

		/// <summary>
		/// Null on both sides counts as equal, and null on one side only counts as unequal.
		/// </summary>
		public static bool operator !=(_FolderInfo left, _FolderInfo right) {
			if (ReferenceEquals(left, null)) return !ReferenceEquals(right, null);
			if (ReferenceEquals(right, null)) return true;
			return left.Id != right.Id;
		}
		public static bool operator ==(_FolderInfo left, _FolderInfo right) {
			if (ReferenceEquals(left, null)) return ReferenceEquals(right, null);
			if (ReferenceEquals(right, null)) return false;
			return left.Id == right.Id;
		}

		/// <summary>
		/// A target that is not a _FolderInfo, null included, is unequal.
		/// </summary>
		override public bool Equals(object target) {
			if (target != null) {
				var target_folder = target as _FolderInfo;
				if (target_folder != null) return this.Id == target_folder.Id;
			}
			return false;
		}
		/// <summary>
		/// Returns cloned folder info instance
		/// </summary>
		/// <returns>Cloned instance</returns>
		public object Clone() {
			_FolderInfo ret = (_FolderInfo)this.MemberwiseClone();
			ret.Id = this.Id;
			ret.DisplayName = this.DisplayName == null ? null : string.Copy(this.DisplayName);
			ret.FolderPath = this.FolderPath == null ? null : string.Copy(this.FolderPath);
			ret.EntryID = this.EntryID == null ? null : string.Copy(this.EntryID);
			return ret;
		}

		/// <summary>
		/// Hashes the string form of Id, so it agrees with Equals, which also looks only at Id.
		/// </summary>
		public override int GetHashCode() {
			int hashCode = 1996051701;
			hashCode = hashCode + EqualityComparer<string>.Default.GetHashCode(this.Id.ToString());
			return hashCode;
		}
	}
}
