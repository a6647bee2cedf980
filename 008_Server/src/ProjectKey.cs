    partial class ProjectKey
    {
        /// <summary>
        /// Stores the key passed to the constructor unchanged.
        /// </summary>
        private int nKey;

        public ProjectKey(int key)
        {
            nKey = key;
        }
    }
