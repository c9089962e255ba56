// Stand-in for iOS's Foundation (MonoTouch.Foundation), which this machine lacks: only the types and
// members that the app calls, so that it runs on .NET under the text host in UIKit.cs.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MonoTouch.Foundation
{
	// The name under which a class is known to iOS; UIApplication.Main finds the delegate by it.
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class NSObject
	{
	}

	public class NSString : NSObject
	{
		readonly string value;

		public NSString (string str)
		{
			value = str;
		}

		public override string ToString ()
		{
			return value;
		}

		public override bool Equals (object obj)
		{
			var other = obj as NSString;
			return other != null && other.value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}
	}

	public class NSDictionary : Dictionary<NSObject, NSObject>
	{
	}

	public class NSData
	{
		readonly byte[] bytes;

		internal NSData (byte[] bytes)
		{
			this.bytes = bytes;
		}

		// As iOS writes it: the bytes in hex, four to a group, in angle brackets.
		public string Description {
			get { return "<" + Regex.Replace (Convert.ToHexString (bytes).ToLowerInvariant (), ".{8}(?!$)", "$0 ") + ">"; }
		}
	}

	public class NSIndexPath
	{
		internal NSIndexPath (int row)
		{
			Row = row;
		}

		public int Row { get; private set; }
	}
}
