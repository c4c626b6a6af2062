/*
 * The static constructors make sure NDKPlugin exists before either class is first used.
 */
namespace Ixdalor {
	public class Textdata {
		
		static Textdata() {
			NDKPlugin.EnsureInstantiated();
		}
	}
	
	public class TextdataEntry {
		static TextdataEntry() {
			NDKPlugin.EnsureInstantiated();
		}
	}
	
}
