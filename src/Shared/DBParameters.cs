using System.Collections;
using System.Collections.Generic;

namespace Bralerio.Shared
{
    /// <summary>
    /// A named value handed to a lookup or to the plan helpers.
    /// </summary>
    public class DBParameter
    {
        private string name = "";
        private object value = null;

        public DBParameter(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
        }
    }

    /// <summary>
    /// Named values, enumerated in the order they were added.
    /// </summary>
    public class DBParameters : IEnumerable<DBParameter>
    {
        private List<DBParameter> parameters = new List<DBParameter>();

        public void Add(DBParameter parameter)
        {
            parameters.Add(parameter);
        }

        /// <summary>
        /// The parameter of that name, or null when there is none.
        /// </summary>
        public DBParameter Item(string name)
        {
            return parameters.Find(parameter => parameter.Name == name);
        }

        public IEnumerator<DBParameter> GetEnumerator()
        {
            return parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
