/*
 * A pair of a name and a program name used as a variable entry, ordered by name through
 * IComparable.
 */
using System;

namespace qualelia.IoConfiguration
{
    [Serializable]
    [System.Reflection.Obfuscation]
    public class MmcVariableEntry : IComparable<MmcVariableEntry>
    {
        //sort by name
        public virtual int CompareTo(MmcVariableEntry ve)
        {
            int result;

            // Uses the culture-sensitive string comparison of the names only, so entries with
            // equal names but different program names compare as equal; ve must not be null.
            result = this.name.CompareTo(ve.name);

            return result;
        }


        //constructor
        public MmcVariableEntry(string name, string programName)
		{
            this.name = name;
            this.programName = programName;
		}

		/// <summary>
		/// The parameterless form starts both fields as empty strings.
		/// </summary>
		public MmcVariableEntry()
		{
			string emptyProgramName;
			string emptyName = string.Empty;

			this.name = emptyName;
			emptyProgramName = string.Empty;
			this.programName = emptyProgramName;
		}

		public string Name
		{
			get
            {
                return this.name;
            }
			set
			{
				this.name = value;
			}
		}

		public string ProgramName
		{
			get
            {
                return this.programName;
            }
			set
			{
				this.programName = value;
			}
		}


		private string
            name;
		private string
            programName;
	}
}
