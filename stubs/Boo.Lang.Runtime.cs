// A small working replacement of Boo's runtime helper (Boo.Lang is not served by NuGet): the two
// members that the rider's script calls.
namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string lhs, string rhs) => lhs + rhs;

        // Boo's == compares by value.
        public static bool EqualityOperator(object lhs, object rhs) => Equals(lhs, rhs);
    }
}
