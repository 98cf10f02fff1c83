/*
 * Makes this object's transform hierarchy copy, every frame, the world position and rotation of a
 * matching hierarchy under FollowObj. Pairs are matched by transform name only when FollowObj
 * changes, then reused by each Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class BindBoneBehavior : MonoBehaviour
{
    private class BindInfo
    {
        public Transform src;
        public Transform dst;
    }
    private List<BindInfo> _info_list = new List<BindInfo>();

    public GameObject FollowObj;
    private GameObject _follow;

    void Update()
    {
        // Rebuilds pairs only when FollowObj points at a new object; setting it to null keeps
        // following the last one.
        if (_follow != FollowObj && FollowObj != null)
        {
            InitFollowDict();
        }
        if (_follow != null)
        {
            for (var i = 0; i < _info_list.Count; ++i)
            {
                var info = _info_list[i];
                info.dst.position = info.src.position;
                info.dst.rotation = info.src.rotation;
            }
        }
    }

    private void InitFollowDict()
    {
        _follow = FollowObj;
        _info_list.Clear();
        // Each transform under this object follows the transform of the same name under FollowObj.
        var src_list = FollowObj.GetComponentsInChildren<Transform>(true);
        foreach (var dst in GetComponentsInChildren<Transform>(true))
        {
            // Linear search per child, so with duplicate names the first match in src_list wins.
            var src = System.Array.Find(src_list, t => t.name == dst.name);
            if (src != null)
                _info_list.Add(new BindInfo { src = src, dst = dst });
        }
    }
}
