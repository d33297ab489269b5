// Stand-in for FinalIK (full-body biped IK, look-at IK, hand poser): a plain solver that keeps the
// bones at their start pose, lets hands that cannot reach their targets pull the pelvis, and places
// hands and feet on their targets by weight. LookAtIK and HandPoser only hold their settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion
{
    [Serializable]
    public class BipedReferences
    {
        public Transform root, pelvis, leftThigh, leftCalf, leftFoot, rightThigh, rightCalf, rightFoot;
        public Transform leftUpperArm, leftForearm, leftHand, rightUpperArm, rightForearm, rightHand, head;
        public Transform[] spine = new Transform[0];

        // Every bone below the root (the root itself is moved by game code and is never reset).
        internal List<Transform> Bones()
        {
            var list = new List<Transform> { pelvis, leftThigh, leftCalf, leftFoot, rightThigh, rightCalf, rightFoot,
                leftUpperArm, leftForearm, leftHand, rightUpperArm, rightForearm, rightHand, head };
            if (spine != null) list.AddRange(spine);
            list.RemoveAll(t => t == null);
            return list;
        }
    }
}

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKEffector
    {
        public Transform target;
        public float positionWeight, rotationWeight, maintainRelativePositionWeight;
    }

    [Serializable]
    public class BendConstraint { public float weight = 1f; }

    [Serializable]
    public class FBIKChain
    {
        public float pull = 1f, reach, push, pushParent;
        public BendConstraint bendConstraint = new BendConstraint();
    }

    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public float IKPositionWeight = 1f;
        public float spineStiffness, pullBodyVertical, pullBodyHorizontal;
        public IKEffector bodyEffector = new IKEffector(), leftHandEffector = new IKEffector(), rightHandEffector = new IKEffector();
        public IKEffector leftFootEffector = new IKEffector(), rightFootEffector = new IKEffector();
        public IKEffector leftShoulderEffector = new IKEffector(), rightShoulderEffector = new IKEffector();
        public FBIKChain leftArmChain = new FBIKChain(), rightArmChain = new FBIKChain(), leftLegChain = new FBIKChain(), rightLegChain = new FBIKChain();
        /// <summary>Raised after every solve (also after a solve started from inside a handler).</summary>
        public Action OnPostUpdate;

        BipedReferences _refs;
        float _leftArmLength, _rightArmLength;
        int _depth;

        internal void Init(BipedReferences refs)
        {
            _refs = refs;
            _leftArmLength = Length(refs.leftUpperArm, refs.leftForearm, refs.leftHand);
            _rightArmLength = Length(refs.rightUpperArm, refs.rightForearm, refs.rightHand);
        }

        static float Length(Transform a, Transform b, Transform c)
        {
            return a == null || b == null || c == null ? 0f : Vector3.Distance(a.position, b.position) + Vector3.Distance(b.position, c.position);
        }

        public void Update()
        {
            // Handlers may call Update again (one nested solve is expected); deeper nesting is cut off.
            if (_refs == null || _depth > 3) return;
            _depth++;
            try
            {
                float w = Mathf.Clamp01(IKPositionWeight);
                if (w > 0f)
                {
                    Vector3 offset = Vector3.zero;
                    int arms = 0;
                    Pull(leftHandEffector, leftArmChain, _refs.leftUpperArm, _leftArmLength, w, ref offset, ref arms);
                    Pull(rightHandEffector, rightArmChain, _refs.rightUpperArm, _rightArmLength, w, ref offset, ref arms);
                    if (arms > 0 && _refs.pelvis != null) _refs.pelvis.position = _refs.pelvis.position + offset / arms;
                    Place(leftHandEffector, _refs.leftHand, w);
                    Place(rightHandEffector, _refs.rightHand, w);
                    Place(leftFootEffector, _refs.leftFoot, w);
                    Place(rightFootEffector, _refs.rightFoot, w);
                }
                if (OnPostUpdate != null) OnPostUpdate();
            }
            finally { _depth--; }
        }

        // The part of the target distance the straight arm cannot cover, scaled by pull and weights.
        static void Pull(IKEffector e, FBIKChain chain, Transform upperArm, float armLength, float w, ref Vector3 offset, ref int arms)
        {
            if (e.target == null || e.positionWeight <= 0f || upperArm == null || armLength <= 0f) return;
            arms++;
            Vector3 d = e.target.position - upperArm.position;
            float dist = d.magnitude;
            if (dist > armLength) offset += d * ((dist - armLength) / dist * chain.pull * Mathf.Clamp01(e.positionWeight) * w);
        }

        static void Place(IKEffector e, Transform bone, float w)
        {
            if (e.target == null || bone == null) return;
            float pw = Mathf.Clamp01(e.positionWeight) * w, rw = Mathf.Clamp01(e.rotationWeight) * w;
            if (pw > 0f) bone.position = Vector3.Lerp(bone.position, e.target.position, pw);
            if (rw > 0f) bone.rotation = Quaternion.Slerp(bone.rotation, e.target.rotation, rw);
        }
    }

    public class FullBodyBipedIK : MonoBehaviour
    {
        public RootMotion.BipedReferences references = new RootMotion.BipedReferences();
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        List<Transform> _bones;
        Vector3[] _localPositions;
        Quaternion[] _localRotations;

        void Start()
        {
            _bones = references.Bones();
            _localPositions = new Vector3[_bones.Count];
            _localRotations = new Quaternion[_bones.Count];
            for (int i = 0; i < _bones.Count; i++)
            {
                _localPositions[i] = _bones[i].localPosition;
                _localRotations[i] = _bones[i].localRotation;
            }
            solver.Init(references);
        }

        // No animation drives the bones here, so each frame starts from the pose captured at Start.
        void Update()
        {
            if (_bones == null) return;
            for (int i = 0; i < _bones.Count; i++)
            {
                if (_bones[i] == null) continue;
                _bones[i].localPosition = _localPositions[i];
                _bones[i].localRotation = _localRotations[i];
            }
        }

        void LateUpdate() { solver.Update(); }
    }

    [Serializable]
    public class IKSolverLookAt
    {
        public Transform target;
        public float IKPositionWeight = 1f;
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }
}

// ClimberController names HandPoser without importing RootMotion.FinalIK, so it sits in the global namespace.
public class HandPoser : MonoBehaviour
{
    public Transform poseRoot;
    public float weight;
}
