/*
 * Reads and writes integer, string and boolean settings below basePath, either under the local
 * machine root or under the current user root. Each accessor opens a key through GetKey, reads or
 * writes through GetValue or SetValue, and then closes the key. Reads open the key read-only
 * without creating it and fall back to the supplied default. Writes open the key with write access
 * and create missing path segments. A failed registry read or write shows a message box instead of
 * throwing, and booleans are stored as DWORD values 0 and 1.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace SiCommonPortalController
{
	public static class SiCPortalRegistryHelper
	{
		/// <summary>
		/// Joined by plain concatenation, so each path argument is expected to be relative, without
		/// a leading separator, e.g. "Portal" gives "Software/Evvovik/Portal".
		/// </summary>
		public static string basePath = @"Software/Evvovik/";

		public enum SiERegistryScope
		{
			System = 0,
			User = 1
		};

		public static int GetConfigInt(SiCPortalRegistryHelper.SiERegistryScope scope, string path, string name, int defaultValue)
		{
			// Opens read-only and creates nothing, so a missing key returns defaultValue without
			// touching the registry.
			RegistryKey rkey = GetKey(ConvertScopeToRegistryKey(scope), basePath + path, false, false);

			if (rkey != null)
			{
				// A value stored with another type, such as a string, makes this cast throw
				// InvalidCastException. If the read fails, GetValue returns null, and unboxing
				// null throws.
				int value = (int)GetValue(rkey, name, defaultValue);
				rkey.Close();
				return value;
			}
			else
			{
				return defaultValue;
			}
		}

		public static void SetConfigInt(SiCPortalRegistryHelper.SiERegistryScope scope, string path, string name, int value)
		{
			// Write access and creation are both requested. If the key still cannot be opened, the
			// value is dropped without any message.
			RegistryKey rkey = GetKey(ConvertScopeToRegistryKey(scope), basePath + path, true, true);

			if (rkey != null)
			{
				SetValue(rkey, name, value, RegistryValueKind.DWord);
				rkey.Close();
			}
		}

		public static string GetConfigString(SiCPortalRegistryHelper.SiERegistryScope scope, string path, string name, string defaultValue)
		{
			RegistryKey rkey = GetKey(ConvertScopeToRegistryKey(scope), basePath + path, false, false);

			if (rkey != null)
			{
				string value = (string)GetValue(rkey, name, defaultValue);
				rkey.Close();
				return value;
			}
			else
			{
				return defaultValue;
			}
		}

		public static void SetConfigString(SiCPortalRegistryHelper.SiERegistryScope scope, string path, string name, string value)
		{
			RegistryKey rkey = GetKey(ConvertScopeToRegistryKey(scope), basePath + path, true, true);

			if (rkey != null)
			{
				SetValue(rkey, name, value, RegistryValueKind.String);
				rkey.Close();
			}
		}

		public static bool GetConfigBool(SiCPortalRegistryHelper.SiERegistryScope scope, string path, string name, bool defaultValue)
		{
			// Only a stored 1 reads as true. For example, a stored 2 gives false, and a missing
			// key gives 1 or 0 taken from defaultValue.
			int value = defaultValue ? 1 : 0;
			value = GetConfigInt(scope, path, name, value);
			return (value == 1);
		}
		public static void SetConfigBool(SiCPortalRegistryHelper.SiERegistryScope scope, string path, string name, bool value)
		{
			SetConfigInt(scope, path, name, value ? 1 : 0);
		}

		static RegistryKey ConvertScopeToRegistryKey(SiCPortalRegistryHelper.SiERegistryScope scope)
		{
			switch (scope)
			{
				case SiERegistryScope.System:
					return Registry.LocalMachine;
				case SiERegistryScope.User:
					return Registry.CurrentUser;
				default:
					// An undefined scope yields null, and GetKey then throws
					// NullReferenceException when it calls OpenSubKey on it.
					return null;
			}
		}

		public static void DeleteConfigKey(string key)
		{
			// Always works under the current user root, whatever the scope, with key relative to
			// basePath. DeleteSubKeyTree throws when that subkey does not exist.
			RegistryKey rkey = GetKey(Registry.CurrentUser, basePath, true, false);

			if (rkey != null)
			{
				rkey.DeleteSubKeyTree(key);
				rkey.Close();
			}
		}

		private static object GetValue(RegistryKey rk, string name, object defaultValue, RegistryValueOptions options = RegistryValueOptions.None)
		{
			if (rk == null) return null;
			object value = null;
			try
			{
				// A failure shows a message and leaves value null, so the caller gets null rather
				// than defaultValue.
				value = rk.GetValue(name, defaultValue, options);
			}
			catch (Exception )
			{
				showMessage("Registry: GetValue " + name + " failed.");
			}
			return value;
		}

		private static void SetValue(RegistryKey rk, string name, object value, Microsoft.Win32.RegistryValueKind valueKind)
		{
			if (rk == null) return;
			try
			{
				rk.SetValue(name, value, valueKind);
			}
			catch (Exception )
			{
				showMessage("Registry: SetValue " + name + " failed.");
			}
		}

		/// <summary>
		/// The message box stays in a method of its own, so the registry access loads without WPF where WPF is missing.
		/// </summary>
		private static void showMessage(string text)
		{
			MessageBox.Show(text);
		}

		private static RegistryKey GetKey(RegistryKey baseKey, string path, bool writeAccess, bool createIfNotExists)
		{
			// First tries the whole path in one call. If that fails, it walks the '/'-separated
			// segments one at a time.
			RegistryKey result = baseKey.OpenSubKey(path, writeAccess);

			if (result != null)
			{
				return result;
			}

			// Example: "Software/Evvovik/Portal" splits into three segments that are opened in
			// turn from baseKey.
			string[] pathNames = path.Split('/');

			RegistryKey bk = baseKey;
			foreach (String pathName in pathNames)
			{
				result = bk.OpenSubKey(pathName, writeAccess);
				if (result == null && createIfNotExists)
				{
					// Passes one segment at a time, so CreateKey creates just that missing segment
					// here.
					result = CreateKey(bk, pathName, writeAccess);
				}

				// Intermediate keys opened in this loop are closed once the next segment is tried;
				// only the final key is returned to the caller, who closes it.
				if (bk != baseKey)
				{
					bk.Close();
				}

				// Without creation, the first missing segment ends the walk with null.
				if (result == null)
				{
					// Key may not exists
					return null;
				}

				bk = result;
			}

			return result;
		}

		private static RegistryKey CreateKey(RegistryKey baseKey, string path, bool writeAccess)
		{
			// Reuses existing segments and creates missing ones, with ReadWriteSubTree when write
			// access is asked. Returns the deepest key, or null if a segment cannot be created.
			string[] pathNames = path.Split('/');

			RegistryKey bk = baseKey;
			foreach (String pathName in pathNames)
			{
				RegistryKey result = bk.OpenSubKey(pathName, writeAccess);
				if (result == null)
				{
					result = bk.CreateSubKey(pathName, writeAccess ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.Default);
				}

				if (result == null)
				{
					return null;
				}

				bk = result;
			}

			return bk;
		}

	}
}
