/*
 * Pairs eight action strings with eight flags. GetCurrentAction returns the action of the
 * lowest-numbered flag that is set.
 */
namespace solbemex
{
    using UnityEngine;

    public class ActionCommand : MonoBehaviour
    {

        /// <summary>
        /// 根据顺序依次动作
        /// </summary>
        public string act1;
        public string act2;
        public string act3;
        public string act4;
        public string act5;
        public string act6;
        public string act7;
        public string act8;

        public bool flag1;
        public bool flag2;
        public bool flag3;
        public bool flag4;
        public bool flag5;
        public bool flag6;
        public bool flag7;
        public bool flag8;

        public string GetCurrentAction()
        {
            // Example: with flag3 and flag5 true this gives act3. With all flags false it gives
            // null.
            return flag1 ? act1 : flag2 ? act2 : flag3 ? act3 : flag4 ? act4 :
                flag5 ? act5 : flag6 ? act6 : flag7 ? act7 : flag8 ? act8 : null;
        }
    }
}
