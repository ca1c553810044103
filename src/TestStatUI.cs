/*
 * Shows five live counters each frame: game time, frame count, delta time, real time and managed
 * memory. Each counter is drawn by its own digit field. Awake must build each field's digit lookup
 * before any Display call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestStatUI : MonoBehaviour
{
#region Variables
	public TestStatUINumField nf_time, nf_frame, nf_dt, nf_rt, nf_gc;
	
	public Text text;
#endregion

#region Main methods
	public void addListeners() {}
	public void removeListeners() {}
	void Awake() { nf_time.Init(); nf_frame.Init(); nf_dt.Init(); nf_rt.Init(); nf_gc.Init(); }
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	
	void Update() {
		// The time values are converted to milliseconds and truncated to ints before display.
		nf_time.Display((int)(Time.time * 1000));
		nf_frame.Display(Time.frameCount);
		nf_dt.Display((int)(Time.deltaTime * 1000));
		nf_rt.Display((int)(Time.realtimeSinceStartup * 1000));
		nf_gc.Display((int)System.GC.GetTotalMemory(false));
	}
#endregion

#region Debug
	[ContextMenu("Debug")]
	void d_debug() { nf_time.d_d(); nf_frame.d_d(); nf_dt.d_d(); nf_rt.d_d(); nf_gc.d_d(); }
#endregion
}
