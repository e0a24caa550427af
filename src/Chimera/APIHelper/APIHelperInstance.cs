/*
 * Gives callers one lazily created IAPIHelper, backed by APIHelperImpl, through a static property.
 */
namespace Chimera.APIHelper
{
	public sealed class APIHelperInstance
	{
		private static IAPIHelper instance;
		private APIHelperInstance(){
		}

		public static IAPIHelper Instance{
			get{
				// Built on first access; later reads return that same object.
				if (instance == null) 
				{
					instance = new APIHelperImpl ();
				}
				return instance;
			}
		}
	}
}
