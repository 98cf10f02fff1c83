/*
 * Moves the object's height along an AnimationCurve over a given duration. ShowCurve starts a
 * coroutine that sets y to curve.Evaluate(elapsed) every frame while keeping x and z. It ends by
 * snapping y to the value at the end time.
 */
namespace BuildDefine
{
    using UnityEngine;
    using System.Collections;
    public class AnimCurveView : MonoBehaviour
    {
        AnimCurve obj;
        public AnimCurve CurveObject
        {
            set { obj = value; }
            get { return obj; }
        }
        public AnimationCurve curve;
        public void ShowCurve(float t)
        {
            if (curve == null)
                return;
            StartCoroutine(_ShowCurve(t));
        }

        IEnumerator _ShowCurve(float t)
        {
            var postion = gameObject.transform.position;
            var now = 0f;
            while (now < t)
            {
                var v = curve.Evaluate(now);
                postion.y = v;
                gameObject.transform.position = postion;
                yield return null;
                now += Time.deltaTime;
            }

            // The last loop step usually stops short of t, so this final evaluation makes the
            // resting height exactly curve(t).
            var end = curve.Evaluate(t);
            postion.y = end;
            gameObject.transform.position = postion;

        }
    }
}
