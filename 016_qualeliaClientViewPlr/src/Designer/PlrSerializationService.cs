/*
 * Lets the designer capture view controls and later rebuild them as new controls. Serialize
 * accepts only controls whose Tag holds an IView, and it adds a PlrViewCopy of that view to a
 * PlrSerializationStore. Save writes the copy list with BinaryFormatter, and LoadStore reads it
 * back through a binder that accepts only the stored types. Deserialize then has the store create
 * a fresh view for each copy, apply the copy's size and XML configuration, and register the view's
 * control with the designer container. The absolute, member and container-targeted methods do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace qualelia.Client.View.Plr.Designer
{
    internal class PlrSerializationService : ComponentSerializationService
    {
        /// <summary>
        /// Holds the captured views as a list of PlrViewCopy, along with the error text from a
        /// failed Load.
        /// </summary>
        class PlrSerializationStore : SerializationStore
        {
            private IServiceProvider serviceProvider;
            private List<PlrViewCopy> views;
            private string[] errors;

            public PlrSerializationStore(IServiceProvider serviceProvider)
            {
                this.serviceProvider = serviceProvider;
                views = new List<PlrViewCopy>();
            }

            /// <summary>
            /// Reading through StoredTypesBinder makes deserialization stop with a
            /// SerializationException when the stream names any type outside the binder's list.
            /// </summary>
            public PlrSerializationStore(IServiceProvider serviceProvider, Stream stream)
            {
                this.serviceProvider = serviceProvider;

                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new StoredTypesBinder();
                views = bf.Deserialize(stream) as List<PlrViewCopy>;
            }

            /// <summary>
            /// Writes the whole copy list as one object graph, which is the shape the stream
            /// constructor reads back.
            /// </summary>
            public override void Save(Stream stream)
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(stream, views);
            }

            public override void Close()
            {
            }

            public override System.Collections.ICollection Errors
            {
            	get { return errors; }
            }

            public void AddView(IView view)
            {
                views.Add(new PlrViewCopy(view));
            }

            /// <summary>
            /// Needs the PlrView and IDesignerHost services. Any exception, such as a missing
            /// service or invalid configuration XML, is caught and stored as the single entry of
            /// Errors, and null is returned instead of a partial list.
            /// </summary>
            public List<Control> Load()
            {
                try
                {
                    PlrView plr = serviceProvider.GetService(typeof(PlrView)) as PlrView;
                    IDesignerHost host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    UserControl plrControl = host.RootComponent as UserControl;

                    List<Control> viewControls = new List<Control>(views.Count);
                    foreach (PlrViewCopy view in views)
                    {
                        // Each copy yields a new view, built from its stored type name and hosted
                        // by the PlrView's host.
                        IView v = ViewObjectManager.CreateViewObject(view.ViewType, plr.Host);
                        Control control = v.MainControl;
                        control.Size = view.Size;

                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(view.Configuration);
                        v.LoadFromXml(doc);
                        // Setting Tag to the view is what Serialize checks for, so a rebuilt
                        // control can be captured again.
                        control.Tag = v;

                        // Adding the control to the container registers it as a designer
                        // component.
                        host.Container.Add(control);
                        viewControls.Add(control);
                    }

                    return viewControls;
                }
                catch (Exception e)
                {
                    errors = new string[] { e.ToString() };
                }

                return null;
            }
        }

        // Binds only the types that Save writes: the list of view copies and what a copy holds
        class StoredTypesBinder : SerializationBinder
        {
            static readonly Type[] storedTypes = { typeof(List<PlrViewCopy>), typeof(PlrViewCopy[]), typeof(PlrViewCopy),
                typeof(System.Drawing.Point), typeof(System.Drawing.Size) };

            /// <summary>
            /// Matches on the full type name alone and ignores the assembly name. Any unlisted type
            /// throws a SerializationException and ends the read.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in storedTypes)
                    if (type.FullName == typeName)
                        return type;
                throw new SerializationException("A designer store holds no " + typeName);
            }
        }

        IServiceProvider serviceProvider;

        public PlrSerializationService(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public override SerializationStore CreateStore()
        {
            return new PlrSerializationStore(serviceProvider);
        }

        public override SerializationStore LoadStore(Stream stream)
        {
            return new PlrSerializationStore(serviceProvider, stream);
        }

        /// <summary>
        /// A value that is not a control tagged with an IView, or a store created elsewhere, is
        /// ignored without an error.
        /// </summary>
        public override void Serialize(SerializationStore store, object value)
        {
            Control viewContainer = value as Control;
            if (viewContainer == null || !(viewContainer.Tag is IView))
                return;

            PlrSerializationStore plrStore = store as PlrSerializationStore;
            if (plrStore == null)
                return;

            plrStore.AddView(viewContainer.Tag as IView);
        }

        public override void SerializeAbsolute(SerializationStore store, object value)
        {
        }

        public override void SerializeMember(SerializationStore store, object owningObject, MemberDescriptor member)
        {
        }

        public override void SerializeMemberAbsolute(SerializationStore store, object owningObject, MemberDescriptor member)
        {
        }

        /// <summary>
        /// Only stores created by this service can be rebuilt; any other store gives null.
        /// </summary>
        public override System.Collections.ICollection Deserialize(SerializationStore store)
        {
            PlrSerializationStore plrStore = store as PlrSerializationStore;
            if (plrStore == null)
                return null;

            return plrStore.Load();
        }

        public override System.Collections.ICollection Deserialize(SerializationStore store, IContainer container)
        {
            return null;
        }

        public override void DeserializeTo(SerializationStore store, IContainer container, bool validateRecycledTypes, bool applyDefaults)
        {
        }
    }
}
