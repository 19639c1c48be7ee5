// Stand-in for SharpUnit's UnitTest attribute: marks a test method.
using System;

namespace SharpUnit
{
	[AttributeUsage(AttributeTargets.Method)]
	public class UnitTest : Attribute
	{
	}
}
