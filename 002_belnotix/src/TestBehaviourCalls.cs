/*
 * Records which Unity callbacks fire on this object and in what order. Setting EnableDump starts
 * capture at the next Update. Each callback's name and Time.time go into a buffer grouped under
 * frame headers. After three frames the whole log goes out in one Debug.Log call and EnableDump
 * turns off. Canvas.willRenderCanvases is hooked in Awake and unhooked in OnDestroy so canvas
 * updates show up too.
 */
using UnityEngine;

public class TestBehaviourCalls : MonoBehaviour {

    public bool EnableDump;

    bool _is_start;
    int _last_frame;
    int _end_frame;
    System.Text.StringBuilder _log;

    /// <summary>
    /// Does nothing until capture starts; because _last_frame starts at -1, the first traced call
    /// always writes a frame header.
    /// </summary>
    void Trace(string fmt, params object[] args)
    {
        if (_is_start){
            var frame_count = Time.frameCount;
            if (frame_count!=_last_frame){
                _last_frame = frame_count;
                _log.AppendFormat("---- frame:{0} ----\n", frame_count);
            }
            var str = string.Format(fmt, args);
            _log.AppendFormat("{0:f3}, {1}\n", Time.time, str);
        }
    }
    /// <summary>
    /// Runs at the top of Update so capture starts and stops on an Update. Example: starting at
    /// frame 100 sets _end_frame to 103, so frames 100 to 102 are logged, plus any frame 103
    /// callbacks that run before its Update dumps the log.
    /// </summary>
    void OnFrameStart()
    {
        if (!_is_start){
            if (EnableDump){
                _is_start = true;
                _last_frame = -1;
                _end_frame = Time.frameCount + 3;
                _log = new System.Text.StringBuilder();
            }
        }
        else{
            if (Time.frameCount >= _end_frame){
                EnableDump = false;
                _is_start = false;
                Debug.Log(_log);
            }
        }
    }

    void Awake()
    {
        Trace("Awake");
        Canvas.willRenderCanvases += OnRenderCanvas;
    }
    void FixedUpdate()
    {
        Trace("FixedUpdate");
    }
    void LateUpdate()
    {
        Trace("LateUpdate");
    }
    void OnBecameInvisible()
    {
        Trace("OnBecameInvisible");
    }
    void OnBecameVisible()
    {
        Trace("OnBecameVisible");
    }
    void OnCollisionEnter(Collision collision)
    {
        Trace("OnCollisionEnter");
    }
    void OnCollisionExit(Collision collisionInfo)
    {
        Trace("OnCollisionExit");
    }
    void OnCollisionStay(Collision collisionInfo)
    {
        Trace("OnCollisionStay");
    }
    void OnDestroy()
    {
        Trace("OnDestroy");
        Canvas.willRenderCanvases -= OnRenderCanvas;
    }
    void OnDisable()
    {
        Trace("OnDisable");
    }
    void OnDrawGizmos()
    {
        Trace("OnDrawGizmos");
    }
    void OnDrawGizmosSelected()
    {
        Trace("OnDrawGizmosSelected");
    }
    void OnEnable()
    {
        Trace("OnEnable");
    }
    void OnGUI()
    {
        Trace("OnGUI");
    }
    void OnPostRender()
    {
        Trace("OnPostRender");
    }
    void OnPreCull()
    {
        Trace("OnPreCull");
    }
    void OnPreRender()
    {
        Trace("OnPreRender");
    }
    void OnRenderCanvas()
    {
        Trace("OnRenderCanvas");
    }
    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        Trace("OnRenderImage");
        // Copies the source through unchanged so the image still reaches its target while this
        // callback is traced.
        Graphics.Blit(src, dst);
    }
    void OnRenderObject()
    {
        // Camera.current names the camera rendering right now, so each camera's pass is logged
        // separately.
        Trace("OnRenderObject, camera:{0}", Camera.current.name);
    }
    void OnTransformChildrenChanged()
    {
        Trace("OnTransformChildrenChanged");
    }
    void OnTransformParentChanged()
    {
        Trace("OnTransformParentChanged");
    }
    void OnTriggerEnter(Collider other)
    {
        Trace("OnTriggerEnter");
    }
    void OnTriggerExit(Collider other)
    {
        Trace("OnTriggerExit");
    }
    void OnTriggerStay(Collider other)
    {
        Trace("OnTriggerStay");
    }
    void OnValidate()
    {
        Trace("OnValidate");
    }
    void OnWillRenderObject()
    {
        Trace("OnWillRenderObject, camera:{0}", Camera.current.name);
    }
    void Reset()
    {
        Trace("Reset");
    }
    void Start()
    {
        Trace("Start");
    }
    void Update()
    {
        OnFrameStart();
        Trace("Update");
    }
}
