/*
 * After the attached camera renders, raises a static event and passes itself, so a listener can
 * read three camera and alpha pairs, each alpha limited to 0–1 in the Inspector.
 */
using System;
using UnityEngine;

namespace scenario
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class CameraAlphaEffect : MonoBehaviour
    {
        public Camera camera_1;
        [Range(0.0f, 1.0f)]
        public float alpha_1;
        public Camera camera_2;
        [Range(0.0f, 1.0f)]
        public float alpha_2;
        public Camera camera_3;
        [Range(0.0f, 1.0f)]
        public float alpha_3;

        public static event Action<CameraAlphaEffect> OnPostRenderEvent;

        void OnEnable()
        {

        }
        void OnPostRender()
        {
            var evt = OnPostRenderEvent;
            if (evt != null)
                evt(this);
        }
    }
}
