using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace qualelia.Utility
{
	/// <summary>
	/// This class supplies access to the translated string resources.
	/// </summary>
    internal class Localizer
    {
        /// <summary>
        /// The resource manager.
        /// </summary>
        private static WeakReference weakRef;

        /// <summary>
        /// Gets the translated string.
        /// </summary>
        /// <param name="id">The string index. It must start with a 'S' char.</param>
        /// <returns>The translated string.</returns>
        public static string GetString(string id)
        {
            ResourceManager rm = (ResourceManager)weakRef.Target;
            if (rm == null)
            {
                rm = CreateResourceManager();
                weakRef = new WeakReference(rm);
            }

            string ret = rm.GetString(id);
            ret = ret.Replace("\\r\\n", "\r\n");
            ret = ret.Replace("\\t", "\t");
            return ret;
        }

		/// <summary>
		/// Gets a translated, formatted string.
		/// </summary>
		/// <param name="fmt">A format string.</param>
		/// <param name="obj1"></param>
		/// <returns>A translated, formatted string.</returns>
		public static string Format(string fmt,object obj1)
		{
			return string.Format(GetString(fmt),obj1);
		}

		/// <summary>
		/// Gets a translated, formatted string.
		/// </summary>
		/// <param name="fmt">A format string.</param>
		/// <param name="obj1"></param>
		/// <param name="obj2"></param>
		/// <returns>A translated, formatted string.</returns>
		public static string Format(string fmt,object obj1,object obj2)
		{
			return string.Format(GetString(fmt),obj1,obj2);
		}

		/// <summary>
		/// Gets a translated, formatted string.
		/// </summary>
		/// <param name="fmt">A format string.</param>
		/// <param name="obj1"></param>
		/// <param name="obj2"></param>
		/// <param name="obj3"></param>
		/// <returns>A translated, formatted string.</returns>
		public static string Format(string fmt,object obj1,object obj2,object obj3)
		{
			return string.Format(GetString(fmt),obj1,obj2,obj3);
		}

		/// <summary>
		/// Gets a translated, formatted string.
		/// </summary>
		/// <param name="fmt">A format string.</param>
		/// <param name="args">The formattters.</param>
		/// <returns>A translated, formatted string.</returns>
		public static string Format(string fmt, params object[] args)
		{
			return string.Format(GetString(fmt),args);
		}

        public static bool IsBitmapAvailable(string name)
        {
            Assembly a = Assembly.GetAssembly(typeof(Localizer));
            Stream s = a.GetManifestResourceStream("qualelia.Expressions." + name);
            if (s == null)
                return false;
            s.Dispose();
            return true;
        }

        /// <summary>
        /// Gets a bitmap resource.
        /// </summary>
        /// <param name="name">The resource name.</param>
        /// <returns>The bitmap.</returns>
        public static Bitmap GetBitmap(string name)
        {
            Assembly a = Assembly.GetAssembly(typeof(Localizer));
            Stream s = a.GetManifestResourceStream("qualelia.Expressions." + name);
            if (s == null)
                return null;
            Bitmap bmp = new Bitmap(s);
            return bmp;
        }

        public static Bitmap GetTransparentBitmap(string name)
        {
            Bitmap ret = GetBitmap(name);
            if (ret == null)
                return null;
            ret.MakeTransparent(ret.GetPixel(1, 1));
            return ret;
        }

        public static Stream GetResourceStream(string fileName)
        {
            Assembly a = Assembly.GetAssembly(typeof(Localizer));
            return a.GetManifestResourceStream("qualelia.Expressions." + fileName);
        }


        static Localizer()
        {
            ResourceManager rm = CreateResourceManager();
            weakRef = new WeakReference(rm);
        }

        private static ResourceManager CreateResourceManager()
        {
            Assembly a = Assembly.GetAssembly(typeof(Localizer));
            return new ResourceManager("qualelia.Expressions.ExpressionResources", a);
        }
    }
}
