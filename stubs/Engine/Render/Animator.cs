// Stand-in for Unity's engine: Animator (parameters kept and given back, host-set states and root motion, the animation step), AnimatorStateInfo, parameter and IK enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum AvatarIKHint { LeftKnee = 0, RightKnee = 1, LeftElbow = 2, RightElbow = 3 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name, m_FullPath;
        readonly float m_NormalizedTime;
        internal AnimatorStateInfo(string name, string fullPath, float normalizedTime) { m_Name = name; m_FullPath = fullPath; m_NormalizedTime = normalizedTime; }
        // the state's short name or "Layer.State"
        public bool IsName(string name) { return !string.IsNullOrEmpty(name) && (name == m_Name || name == m_FullPath); }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public class Animator : Behaviour
    {
        sealed class Param { public AnimatorControllerParameterType type; public float value; }
        sealed class State { public string name = ""; public float start, setAt, length = 1f; }

        readonly Dictionary<string, Param> m_Params = new Dictionary<string, Param>();
        readonly List<string> m_Order = new List<string>();
        readonly Dictionary<int, State> m_States = new Dictionary<int, State>();
        Dictionary<string, Vector3> m_RootMotion = new Dictionary<string, Vector3>();   // copied by Instantiate, as the controller is
        Dictionary<string, string> m_RootMotionPose = new Dictionary<string, string>();   // per parameter: the pose parameter that stops it

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        // Root motion only comes from animation clips; the host may set it (the setter is not Unity API).
        public Vector3 deltaPosition { get; set; }

        // Parameters exist once something set them (there is no controller asset).
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (string n in m_Order) list.Add(new AnimatorControllerParameter { name = n, type = m_Params[n].type });
                return list.ToArray();
            }
        }

        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            if (name == null) return;
            if (!m_Params.TryGetValue(name, out Param p)) { m_Params[name] = p = new Param { type = type }; m_Order.Add(name); }
            p.value = value;
        }
        float Get(string name) { return name != null && m_Params.TryGetValue(name, out Param p) ? p.value : 0f; }

        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get(name) != 0f; }
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        // damped: moves toward the value by deltaTime / (dampTime + deltaTime) of the way
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float cur = Get(name);
            SetFloat(name, dampTime <= 0f ? value : cur + (value - cur) * (deltaTime / (dampTime + deltaTime)));
        }
        public float GetFloat(string name) { return Get(name); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 1f); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 0f); }
        public bool IsParameterControlledByCurve(string name) { return false; }   // no clips, no curves

        // The state a layer is in: set by the host (no controller asset here); normalizedTime runs on with Time.time * speed / length.
        public void SetState(int layer, string stateName, float normalizedTime, float length = 1f)
        {
            m_States[layer] = new State { name = stateName ?? "", start = normalizedTime, setAt = Time.time, length = length > 0f ? length : 1f };
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_States.TryGetValue(layerIndex, out State s)) s = new State { setAt = Time.time };
            float t = s.start + (Time.time - s.setAt) * speed / s.length;
            return new AnimatorStateInfo(s.name, (layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex) + "." + s.name, t);
        }

        // Host-facing (not Unity API): the root motion the controller's clips would bring, in metres per second along the
        // object's own axes per unit of a float parameter (e.g. a walk blend driven by "Forward"); with a pose parameter, only
        // while that parameter is 0 (another pose, e.g. seated, has clips without root motion).
        public void SetRootMotion(string parameter, Vector3 perUnit, string poseParameter = null)
        {
            m_RootMotion[parameter] = perUnit;
            m_RootMotionPose[parameter] = poseParameter;
        }

        // The player loop's animation step (after Update): the frame's root motion, then OnAnimatorMove on the animator's
        // object (or, with none there and applyRootMotion on, the move itself), then OnAnimatorIK (layer 0).
        internal static void Step()
        {
            foreach (Animator a in FindObjectsOfType<Animator>())
            {
                if (!a.isActiveAndEnabled) continue;
                if (a.m_RootMotion.Count > 0)
                {
                    Vector3 v = Vector3.zero;
                    foreach (var p in a.m_RootMotion) if (a.Get(a.m_RootMotionPose[p.Key]) == 0f) v += p.Value * a.Get(p.Key);
                    a.deltaPosition = a.transform.rotation * v * (Time.deltaTime * a.speed);
                }
                Component[] parts = a.GetComponents<Component>();
                if (!EngineHost.SendMessageTo(parts, "OnAnimatorMove", null) && a.applyRootMotion)
                {
                    CharacterController cc = a.GetComponent<CharacterController>();
                    if (cc != null) cc.Move(a.deltaPosition); else a.transform.position += a.deltaPosition;
                }
                EngineHost.SendMessageTo(parts, "OnAnimatorIK", 0);
            }
        }

        // IK needs a humanoid skeleton, which art would bring: the goals are accepted and not solved.
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
    }
}
