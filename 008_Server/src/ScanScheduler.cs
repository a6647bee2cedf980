/*
 * Holds read groups of analog tags and expressions with their owner and rate. ResetValues sets
 * every tag of a group to 0 and then calls that group's owner Refresh once.
 */
using System.Collections;

internal partial class ScanScheduler
{
    protected ScanScheduler.ReadGroup[] groups;

    public void ResetValues()
    {
        for (int i = 0; i < this.groups.Length; i++)
        {
            AnalogChannel2[] tags = this.groups[i].tags;
            for (int j = 0; j < tags.Length; j++)
            {
                tags[j].CurrentValue = 0f;
            }
            this.groups[i].owner.Refresh();
        }
    }

    protected partial class ReadGroup
    {
        public ReadOwner owner;
        public AnalogChannel2[] tags;
        public int rate;

        /// <summary>
        /// ToArray with a type throws if a list holds an element of another type. The owner must
        /// also be a ModuleBase, or reading the rate fails.
        /// </summary>
        public ReadGroup(ReadOwner owner, ArrayList expressionList, ArrayList tagList)
        {
            this.owner = owner;
            this.expressions = (ExpressionChannel[])expressionList.ToArray(typeof(ExpressionChannel));
            this.tags = (AnalogChannel2[])tagList.ToArray(typeof(AnalogChannel2));
            this.rate = (owner as ModuleBase).Timebase;
        }
    }
}
