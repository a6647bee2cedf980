/*
 * Stores a view with a Guid, and both Equals overloads and the hash code read only the Guid.
 */
using System;
namespace qualelia.Client.View
{
    public class ContainedView : IEquatable<ContainedView>
    {
        protected Guid guid;
        protected IView view;

        public ContainedView(IView view, Guid guid)
        {
            this.view = view;
            this.guid = guid;
        }

        public Guid Guid { get { return guid; } }
        public IView View { get { return view; } }

        public bool Equals(ContainedView other)
        {
            return other != null && this.guid.Equals(other.guid);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a ContainedView becomes null through as, so it compares
            // unequal.
            return this.Equals(obj as ContainedView);
        }

        public override int GetHashCode()
        {
            // Uses the same field as Equals, so equal entries share a hash.
            return guid.GetHashCode();
        }
    }
}
