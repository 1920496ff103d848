// Stand-in for Cinemachine's virtual camera and brain (the package is not available here).
// The live virtual camera is the enabled one on an active object that was enabled last; each change of
// it starts a blend of the brain's blend time, during which the brain's camera eases from where it was
// to the live camera's pose (looking at its LookAt if set).
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        static int enableCount;

        public Transform LookAt;
        internal int enabledOrder;

        void OnEnable()
        {
            enabledOrder = ++enableCount;
        }

        internal Quaternion AimRotation()
        {
            if (LookAt != null)
            {
                Vector3 dir = LookAt.position - transform.position;
                if (dir.sqrMagnitude > 1e-8f)
                {
                    return Quaternion.LookRotation(dir);
                }
            }
            return transform.rotation;
        }
    }

    public struct CinemachineBlendDefinition
    {
        public float m_Time;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition { m_Time = 2f };

        CinemachineVirtualCamera live;
        bool started;
        float blendElapsed;
        float blendDuration;
        Vector3 fromPosition;
        Quaternion fromRotation;

        public CinemachineVirtualCamera ActiveVirtualCamera => started ? live : FindLive();

        // A change the brain has not taken up yet counts as blending already.
        public bool IsBlending => Blending || (started && FindLive() != live && m_DefaultBlend.m_Time > 0f);

        // A small allowance, so that a blend of whole frames is not missed by rounding.
        bool Blending => blendElapsed < blendDuration - 1e-4f;

        static CinemachineVirtualCamera FindLive()
        {
            CinemachineVirtualCamera best = null;
            foreach (var cam in FindObjectsOfType<CinemachineVirtualCamera>())
            {
                if (cam.enabled && cam.gameObject.activeInHierarchy && (best == null || cam.enabledOrder > best.enabledOrder))
                {
                    best = cam;
                }
            }
            return best;
        }

        void LateUpdate()
        {
            CinemachineVirtualCamera now = FindLive();
            if (!started)
            {
                started = true;
                live = now;
            }
            else if (now != live)
            {
                live = now;
                blendElapsed = 0f;
                blendDuration = m_DefaultBlend.m_Time;
                fromPosition = transform.position;
                fromRotation = transform.rotation;
            }
            else
            {
                blendElapsed += Time.deltaTime;
            }

            if (live == null)
            {
                return;
            }
            Vector3 position = live.transform.position;
            Quaternion rotation = live.AimRotation();
            if (Blending)
            {
                float t = blendElapsed / blendDuration;
                t = t * t * (3f - 2f * t);
                position = Vector3.Lerp(fromPosition, position, t);
                rotation = Blend(fromRotation, rotation, t);
            }
            transform.SetPositionAndRotation(position, rotation);
        }

        // Normalised lerp along the shorter arc.
        static Quaternion Blend(Quaternion a, Quaternion b, float t)
        {
            float s = Quaternion.Dot(a, b) < 0f ? -1f : 1f;
            return new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t,
                a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t).normalized;
        }
    }
}
