// Stand-in for the UnityScript runtime library: only the array length that World.cs calls.
namespace UnityScript.Lang
{
	public static class Extensions
	{
		public static int get_length(System.Array array) => array.Length;
	}
}
