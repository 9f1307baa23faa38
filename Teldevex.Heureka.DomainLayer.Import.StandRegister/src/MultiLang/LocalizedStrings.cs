using System.Resources;
using System.Threading;
using System.Globalization;
using System.Reflection;
namespace MultiLang
{
	// A LocalizedStrings class that you can use as an easy way to switch the string resource
	// loaded for controls and windows visible to the user, that is the essential look
	// and feel of the application.
	// Usage: 
	// Before Application is run : 
	//   LocalizedStrings.ml_UseCulture(new CultureInfo( "sv" )); // To give the application a certain language.
	// In any member of a form/control  when a message is to be sent to the user: 
	// message box text...   MessageBox.Show( LocalizedStrings.ml_string( 20202, "Hello World!" ));
	// Any member : track bar label text...  myTrackBar.Minimum = 0; 
	// myTrackBar.Maximum = 50;
	// myTrackBar.TickFrequency = 10; 
	// myTrackBar.LargeChange = 10;
	// myTrackBar.Name = LocalizedStrings.ml_string( 20201, "Track Bar A" );
	internal class LocalizedStrings
	{
		// You'll need to edit here to match the "RootNamespace" to your project and the 
		// name of the resource that you created.
		private static string RootNamespace = "Teldevex.Heureka.DomainLayer.Import.StandRegister";
		/// <summary>
		/// Created once in the static constructor; all lookups go through this one manager.
		/// </summary>
		private static ResourceManager ResMgr;
		public static string[] SupportedCultures = { "en", "sv" };
		static LocalizedStrings()
		{
			// Resources embedded under the project's root namespace are named with that prefix, so
			// the prefix decides which embedded table is found.
			if( RootNamespace.Length > 0 )
			{
				ResMgr = new ResourceManager( RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
			}
			else
			{
				ResMgr = new ResourceManager( "MultiLang", Assembly.GetExecutingAssembly());
			}
		}
		// For applications with different languages in multiple files you can call
		// this function explicitly for each file. 
		public static void ml_UseCulture( System.Globalization.CultureInfo ci )
		{
			// Only the calling thread switches language; strings looked up on other threads keep
			// their own UI culture.
			System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
		}
		// You can call this function from any member in your form/control/file to
		// load a string with multi-language support.
		public static string ml_string( int StringID, string Text )
		{
			// The Text argument is never returned; the displayed string always comes from the
			// resources, even when the key is missing.
			return ml_resource( StringID );
		}
		public static string ml_resource( int StringID )
		{
			// Resource keys are the number prefixed by an underscore, so 20202 is looked up as
			// "_20202".
			string StrIdx = "_" + StringID;
			return( ResMgr.GetString( StrIdx ));
		}
	}
}
