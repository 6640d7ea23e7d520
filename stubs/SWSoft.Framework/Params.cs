// Stand-in for the outside framework's shared parameter list: the named values that DBVisitor
// binds to the next statements it runs.
using System.Collections.Generic;

namespace SWSoft.Framework
{
    public static class Params
    {
        public static List<Parameter> Items { get; } = new List<Parameter>();
    }

    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
