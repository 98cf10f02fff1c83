/*
 * Collects the colliders reported by OnTriggerStay during each physics step. FixedUpdate clears
 * the list and sets HasUpdate, which nothing here resets. GetCurrentList returns the live list,
 * not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace scenario
{
    [ExecuteInEditMode]
    public class BoxBehaviour : MonoBehaviour
    {
        private Collider _collider;
        public Collider Collider { get { return _collider ?? (_collider = GetComponent<Collider>()); } }
        private bool _has_update;
        private List<Collider> _list = new List<Collider>();
        public List<Collider> GetCurrentList()
        {
            return _list;
        }
        public bool HasUpdate
        {
            get { return _has_update; }
        }
        void FixedUpdate()
        {
            _list.Clear();
            _has_update = true;
        }

        void OnTriggerStay(Collider other)
        {
            _list.Add(other);
        }
    }
}
