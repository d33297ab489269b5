/*
 * Declares empty MonoBehaviour types, one per humanoid bone or holder. None carries data or
 * behaviour, so attaching one to a GameObject only gives that object a type that a component
 * lookup such as GetComponent can find.
 */
using UnityEngine;

using RootMotion;


namespace midafen.braneria.ClimberGame
{
	public class HumanoidHeadBone : MonoBehaviour {}

	public class HumanoidHipBone : MonoBehaviour {}

	public class HumanoidInnerHolder : MonoBehaviour {}

	public class HumanoidLeftClavicleBone : MonoBehaviour {}

	public class HumanoidLeftFootBone : MonoBehaviour {}

	public class HumanoidLeftForeArmBone : MonoBehaviour {}

	public class HumanoidLeftHandBone : MonoBehaviour {}

	public class HumanoidLeftShinBone : MonoBehaviour {}

	public class HumanoidLeftThighBone : MonoBehaviour {}

	public class HumanoidLeftUpperArmBone : MonoBehaviour {}

	public class HumanoidOuterHolder : MonoBehaviour {}

	public class HumanoidRightClavicleBone : MonoBehaviour {}

	public class HumanoidRightFootBone : MonoBehaviour {}

	public class HumanoidRightForeArmBone : MonoBehaviour {}

	public class HumanoidRightHandBone : MonoBehaviour {}

	public class HumanoidRightShinBone : MonoBehaviour {}

	public class HumanoidRightThighBone : MonoBehaviour {}

	public class HumanoidRightUpperArmBone : MonoBehaviour {}

	public class HumanoidSpineBone : MonoBehaviour {}


}
