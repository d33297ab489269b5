// Stand-in for Energy Bar Toolkit: plain components holding the bar value and the bar opacity.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public int valueCurrent;
}

public class EnergyBarBase : MonoBehaviour
{
    public float opacity = 1f;
}
