/// Attributes for backend classes.
using System;

namespace MadLevelManager.Backend {
    /// Used to enforce very low required dependencies for backends.
    public class Required : System.Attribute {
        /// Create required attribute.
        public Required() {
        }
    }

    /// Used to emphasize that dependency is not required in order for a backend to work.
    public class Optional : System.Attribute {
        /// Create optional attribute.
        public Optional() {
        }
    }

    /// <summary>
    /// Holds the displayed name of a backend class. Readonly, so it is set only by the constructor.
    /// </summary>
    public class DisplayedName : System.Attribute {
        public readonly string name;

        public DisplayedName(string name) {
            this.name = name;
        }
    }

    /// <summary>
    /// Holds a help link for a backend class, fixed at construction.
    /// </summary>
    public class HelpURL : System.Attribute {
        public readonly string url;

        public HelpURL(string url) {
            this.url = url;
        }
    }
}
