/*
 * Names each new component after its type's short name plus a running count kept per type, so
 * views of one type are numbered 1, 2, 3 and so on. Every name is accepted as valid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace qualelia.Client.View.Plr.Designer
{
    internal class NameCreationService : INameCreationService
    {
        private Dictionary<string, int> Counters;

        public NameCreationService()
        {
            Counters = new Dictionary<string, int>();
        }

        public string CreateName(IContainer container, Type dataType)
        {
            int c;
            if (Counters.TryGetValue(dataType.ToString(), out c))
                c++;
            else
                c = 1;

            Counters[dataType.ToString()] = c;

            // For example, the third component of a type whose short name is Gauge is named
            // Gauge3.
            return dataType.Name + c.ToString();
        }

        public bool IsValidName(string name)
        {
            return true;
        }

        public void ValidateName(string name)
        {
        }
    }
}
