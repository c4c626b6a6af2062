/*
 * Turns native array headers, read from unmanaged pointers, into managed lists of strings, ints,
 * doubles and bools. Marshal.PtrToStructure copies each header, which is a count and an element
 * pointer after two private native fields. toList then walks the element buffer at a fixed stride
 * and passes each value through Convert. A zero or negative length, or a null element pointer,
 * gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ixdalor {
	public struct String_Array {

		/// <summary>
		/// These two fields go unused here but sit before length and elements, so removing them
		/// would shift where those are read from.
		/// </summary>
		private UInt32 __CAPI_REFCOUNT;
		private IntPtr __CAPI_NATIVEREF;
	
		public int length;
		public IntPtr elements;
	
		public static List<string> Factory(IntPtr cobj) {
	
			String_Array array = (String_Array)Marshal.PtrToStructure(cobj, typeof(String_Array));
			
			return array.toList();
		}
		
		public static string StringFactory(IntPtr cobj) {
			
			// The pointer itself is stored in thisObj before c_str is converted to a managed
			// string.
			CString cobjCS = (CString)Marshal.PtrToStructure(cobj, typeof(CString));
			cobjCS.thisObj = cobj;
			
			return StringFactory(cobjCS);
		}
		private static string StringFactory(CString cobj) {
			return Convert.toCS_String(cobj.c_str);
		}

		private List<string> toList() {
			if (length <= 0 || elements == IntPtr.Zero) {
				return new List<string>();	
			}
		
			List<string> items = new List<string>(length);
			
			// Slots are read as native pointers, so element 3 is at byte offset 12 on a 32-bit
			// device and 24 on a 64-bit one.
			UInt32 sizeOfString = (UInt32)IntPtr.Size;
			for(int i = 0; i < length; i++) {
				UInt32 offset = (UInt32)i * sizeOfString;
				IntPtr subPointer = Marshal.ReadIntPtr(elements, (int)offset);
				string item = StringFactory(subPointer);
				// Null conversions are skipped, so the list can be shorter than length.
				if (item != null)
					items.Add(item);
			}
			
			return items;
		}
	}

	public struct Integer_Array {

		private UInt32 __CAPI_REFCOUNT;
		private IntPtr __CAPI_NATIVEREF;
	
		public int length;
		public IntPtr elements;
	
		public static List<int> Factory(IntPtr cobj) {
	
			Integer_Array array = (Integer_Array)Marshal.PtrToStructure(cobj, typeof(Integer_Array));
			
			return array.toList();
		}

		private List<int> toList() {
			if (length <= 0 || elements == IntPtr.Zero) {
				return new List<int>();	
			}
		
			List<int> items = new List<int>(length);
			
			UInt32 sizeOfInt = 4;
			for(int i = 0; i < length; i++) {
				UInt32 offset = (UInt32)i * sizeOfInt;
				// Reading the 4 bytes as an int and passing them back through BitConverter yields
				// the same int value.
				int item = BitConverter.ToInt32(BitConverter.GetBytes(Marshal.ReadInt32(elements, (int)offset)), 0);
				items.Add(Convert.toCS_Integer(item));
			}
			
			return items;
		}
	}
	
	public struct Double_Array {

		private UInt32 __CAPI_REFCOUNT;
		private IntPtr __CAPI_NATIVEREF;
	
		public int length;
		public IntPtr elements;
	
		public static List<double> Factory(IntPtr cobj) {
	
			Double_Array array = (Double_Array)Marshal.PtrToStructure(cobj, typeof(Double_Array));
			
			return array.toList();
		}

		private List<double> toList() {
			if (length <= 0 || elements == IntPtr.Zero) {
				return new List<double>();	
			}
		
			List<double> items = new List<double>(length);
			
			UInt32 sizeOfDouble = 8;
			for(int i = 0; i < length; i++) {
				UInt32 offset = (UInt32)i * sizeOfDouble;
				// The 8 raw bytes are read as a long and reinterpreted bit for bit as a double,
				// not converted numerically.
				double item = BitConverter.ToDouble(BitConverter.GetBytes(Marshal.ReadInt64(elements, (int)offset)), 0);
				items.Add(Convert.toCS_Double(item));
			}
			
			return items;
		}
	}
	
	public struct Bool_Array {

		private UInt32 __CAPI_REFCOUNT;
		private IntPtr __CAPI_NATIVEREF;
	
		public int length;
		public IntPtr elements;
	
		public static List<bool> Factory(IntPtr cobj) {
	
			Bool_Array array = (Bool_Array)Marshal.PtrToStructure(cobj, typeof(Bool_Array));
			
			return array.toList();
		}

		private List<bool> toList() {
			if (length <= 0 || elements == IntPtr.Zero) {
				return new List<bool>();	
			}
		
			List<bool> items = new List<bool>(length);
			
			UInt32 sizeOfBool = 1;
			for(int i = 0; i < length; i++) {
				UInt32 offset = (UInt32)i * sizeOfBool;
				// Each bool is one byte at offset i. On a little-endian device, widening it to
				// short puts that byte first, and ToBoolean makes any nonzero byte true.
				bool item = BitConverter.ToBoolean(BitConverter.GetBytes((short)Marshal.ReadByte(elements, (int)offset)), 0);
				items.Add(Convert.toCS_Bool(item));
			}
			
			return items;
		}
	}
	
}
