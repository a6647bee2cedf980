/*
 * An immutable description of one view kind: a type id, a display name, and small and large
 * images, all set once in the constructor and exposed through getters only. Plugins return these
 * from GetViews, and the Type string is what CreateView later receives.
 */
using System.Drawing;

namespace qualelia.Client.View
{
    public class ViewInfo
    {
        private string type;
        private string displayName;
        private Image smallImage;
        private Image largeImage;

        public ViewInfo(string type, string displayName, Image small, Image large)
        {
            this.type = type;
            this.displayName = displayName;
            this.smallImage = small;
            this.largeImage = large;
        }

        public string Type { get => type;  }
        public string DisplayName { get => displayName;  }
        public Image SmallImage { get => smallImage;  }
        public Image LargeImage { get => largeImage; }
    }
}
