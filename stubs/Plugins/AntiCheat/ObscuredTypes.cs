// Stand-in for Anti-Cheat Toolkit (ObscuredInt, ObscuredFloat, ObscuredPrefs): plain values and
// prefs kept as they are (no obscuring) in the engine's PlayerPrefs under the same key.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        int _value;
        public ObscuredInt(int value) { _value = value; }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value._value; }
        public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v._value + 1); }
        public static bool operator ==(ObscuredInt a, ObscuredInt b) { return a._value == b._value; }
        public static bool operator !=(ObscuredInt a, ObscuredInt b) { return a._value != b._value; }
        public bool Equals(ObscuredInt other) { return _value == other._value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public override string ToString() { return _value.ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        float _value;
        public ObscuredFloat(float value) { _value = value; }
        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value._value; }
        public bool Equals(ObscuredFloat other) { return _value.Equals(other._value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public override string ToString() { return _value.ToString(); }
    }

    public static class ObscuredPrefs
    {
        public enum DeviceLockLevel { None, Soft, Strict }

        /// <summary>Kept as settings only: values are stored unobscured and are not bound to a device.</summary>
        public static DeviceLockLevel lockToDevice = DeviceLockLevel.None;
        public static string DeviceID { get; set; } = "";

        // Values are stored unobscured, so there is no key to change.
        public static void SetNewCryptoKey(string key) { }
        public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
