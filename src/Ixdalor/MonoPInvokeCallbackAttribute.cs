/*
 * Two identical attributes, one in namespace Ixdalor and one global, each keep their constructor's
 * Type in a private field.
 */
using System;

namespace Ixdalor {
	public class MonoPInvokeCallbackAttribute : System.Attribute {
		
		private Type type;
		
		public MonoPInvokeCallbackAttribute (Type t)
		{
			type = t;
		}
	}
}

public class MonoPInvokeCallbackAttribute : System.Attribute {
	
	private Type type;
	
	public MonoPInvokeCallbackAttribute (Type t)
	{
		type = t;
	}
}
