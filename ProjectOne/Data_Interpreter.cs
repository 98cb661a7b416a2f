/*
 * Plain value struct of interpreter fields; copying it copies references, so copies share the same
 * lists and array.
 */
using System.Collections.Generic;

namespace ProjectOne
{
    public struct Data_Interpreter
    {
        public int depth;
        public bool main;
        public int indent;
        public List<int> branch_keys;
        public List<object> branch_values;
        public object[] parameters;
    }
}
