using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace PrineVio
{
	/// <summary>
	/// The add-in's connection to Outlook: the objects the other classes share.
	/// </summary>
	public class Connect
	{
		/// <summary>True once the WSOffice library has loaded.</summary>
		public static bool LibrariesLoaded
		{
			get
			{
				try
				{
					return LoadWSOfficeLibrary();
				}
				catch (FileNotFoundException)
				{
					return false;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool LoadWSOfficeLibrary()
		{
			return typeof(WSOffice.WSLoginInfo).Assembly != null;
		}
	}
}
