// Stand-in for SRDebugger: the service state the scripts set (panel trigger on/off, entry code);
// the panel itself is the host's part and reads these.
using System.Collections.Generic;

public delegate void SROptionsPropertyChanged(object sender, string propertyName);

public class SRDebug
{
    public class SettingsData
    {
        /// <summary>Digits to type before the panel opens.</summary>
        public IList<int> EntryCode = new List<int>();
    }

    public static readonly SRDebug Instance = new SRDebug();

    public bool IsTriggerEnabled = true;
    public readonly SettingsData Settings = new SettingsData();
}
