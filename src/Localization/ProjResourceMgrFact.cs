namespace XrtConfigurationTool.Localization
{
	#region Using Directives

	using System;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	using System.Runtime.CompilerServices;

	using NnmMessaging.Localization;

	#endregion

	#region ProjResourceMgrFact

	/// <summary>
	/// A factory class that simplifies the access to the string resources of a project.
	/// </summary>
	public sealed class ProjResourceMgrFact
	{
		#region Data Members

		/// <summary>
		/// This is the actual instance of the ProjResourceMgr for the current assembly.
		/// </summary>
		private static ProjResourceMgr projResourceMgr =
			new ProjResourceMgr(Assembly.GetAssembly(typeof(ProjResourceMgrFact)));

		private static readonly object SyncRoot = new object();

		#endregion

		#region Constructors

		/// <summary>
		/// Private default constructor (cannot create instances of this class).
		/// </summary>
		private ProjResourceMgrFact()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns the string value from the loaded main project resources (your .resx file) that
		/// corresponds to the specified resource string name.
		/// </summary>
		/// <param name="key">
		/// Resource string name whose value like to retrieve.
		/// </param>
		/// <returns>
		/// Resource string value corresponding to the input resource name.
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetString(string key)
		{
			return projResourceMgr.GetString(key);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDotNetGeneratedString(string key)
		{
			string retVal = null;
			try
			{
				// Any exception counts as a missing entry and yields the key itself, so callers
				// always get a non-null string unless the key is null.
				retVal = projResourceMgr.GetDotNetGeneratedString(key);
			}
			catch (Exception)
			{
				// No string found, return the ID
				retVal = key;
			}
			return retVal;
		}

		/// <summary>
		/// Sets CultureInfo's private static default-culture fields through reflection, so the
		/// chosen culture becomes the process-wide default and UI culture. Any failure is
		/// swallowed, so the caller never learns whether the change took effect.
		/// </summary>
		public static void SetDefaultCulture(CultureInfo culture)
		{
			var t = typeof(CultureInfo);
			try
			{
				// Newer frameworks
				t.InvokeMember(
					"s_userDefaultCulture",
					BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.SetField,
					null,
					culture,
					new object[] { culture }
				);

				// If setting the first field throws, this line is skipped, so the culture and UI
				// culture can end up differing.
				t.InvokeMember(
					"s_userDefaultUICulture",
					BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.SetField,
					null,
					culture,
					new object[] { culture }
				);
			}
			catch
			{
				// Fail silently
			}

			// Runs even when the first block failed. Each field-name set is tried on its own, so
			// whichever names this runtime has get set.
			try
			{
				// Older frameworks
				t.InvokeMember(
					"m_userDefaultCulture",
					BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.SetField,
					null,
					culture,
					new object[] { culture }
				);

				t.InvokeMember(
					"m_userDefaultUICulture",
					BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.SetField,
					null,
					culture,
					new object[] { culture }
				);
			}
			catch
			{
				// Fail silently
			}
		}

		#endregion
	}

	#endregion
}
