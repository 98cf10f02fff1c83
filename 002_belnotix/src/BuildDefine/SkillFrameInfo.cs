/*
 * Serializable data for one skill frame, with no behavior: timing values, an effect placed on the
 * attacker, a hit effect and hit animations, a wound type and a camera shake amount. Only
 * attacker_bone_name and WoundType default to string.Empty; the other strings start null.
 */
namespace BuildDefine
{
    using UnityEngine;

    [System.Serializable]
    public class SkillFrameInfo
    {
        public float time;
        public float revert_time;
        public float slow_speed;
        public string attackerEffect;
        public string attacker_bone_name = string.Empty;
        public Vector3 attackerPostion = Vector3.zero;
        public float attackerEffectSpeed;
        public float attackerEffectHeight;
        public float attackerEffectDestroyDistance = 0.1f;
        public bool isAttachToRole;
        public bool isDirect = true;
        public string hitEffect;
        public bool hitIsAttachToRole;
        public bool showHitAnim;
        public string HitAnim; //被击退时的飞行动画
        public string UpAnim;  //被击上天的动画
        public bool IsPlayDie;

        //本次攻击要造成什么样的挨打效果(a:地上 b:前凸起   c:bang!bang! d:bon!bon!) 默认为a
        public string WoundType = string.Empty;

        //攻击时的镜头晃动效果
        public int cameraShock = 1;
    }
}
