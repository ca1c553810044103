/*
 * Turns mouse drags, touches and arrow keys into direction events, and tracks grid cell selection
 * for listeners. Each frame, Update records every active pointer in an InputBuffer through
 * AddOrUpdateFrameBuffer: the mouse uses the ID "-1" and each finger uses its fingerId.
 * AddOrUpdateFrameBuffer raises OnInput once a pointer has moved far enough from its start, and
 * Update then drops any buffer not refreshed that frame. Releases go through RemoveFrameBufferAt
 * for a last distance check. Arrow keys raise OnCellSelected_Movement in selection mode and
 * OnInput during play, and LateUpdate can inject random or AI moves on a timer.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

public class InputController : MonoBehaviour
{
	#region INSTANCE
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before Awake and after destruction.
	/// </summary>
	public static InputController Instance { get; private set; }	
    #endregion

	/// <summary>
	/// Raised when a pointer starts a new buffer and on each gameplay arrow key press, not when a
	/// swipe completes.
	/// </summary>
	public static System.Action OnAnyInput		    = null;
	public static System.Action<LogicalInput> OnInput = null;
	public static System.Action<int, int> OnCellSelected = null;
	public static System.Action<MoveDirection> OnCellSelected_Movement = null;

	[Space(20f)]
	public bool b_selectingCell = false;
	public bool b_selectingTwoCells = false;

	/// <summary>
	/// Per-pointer record holding the start position and time when the pointer was first seen, plus
	/// every position fed in since.
	/// </summary>
	[System.Serializable]
	public class InputBuffer
	{
		public string ID;
		public Vector2 v2_start;
		public float f_startTime;
		public float f_currentTime;
		public List<Vector2> l_frames = new List<Vector2>();
	}

	/// <summary>
	/// One entry per tracked pointer. An entry is removed as soon as it yields a swipe, so a held
	/// finger yields at most one swipe until it is lifted and pressed again.
	/// </summary>
	public List<InputBuffer> l_buffers = new List<InputBuffer>();
	/// <summary>
	/// IDs refreshed during the current Update; any buffer in l_buffers whose ID is not listed here
	/// is dropped at the end of Update.
	/// </summary>
	public List<string> l_frameBuffers = new List<string>();

	/// <summary>
	/// (-1,-1) marks an empty slot; SelectedCell compares against it to find a free slot.
	/// </summary>
	public Vector2 v2_selectedCell_1 = new Vector2(-1f, -1f);
	public Vector2 v2_selectedCell_2 = new Vector2(-1f, -1f);

	public static bool d_disableDetection = false;
	public static bool d_autoInput_ai = false;
	public static bool d_autoInput_random = false;
	float f_timer = -1f;
	float f_totalTimer = 0f;

	/// <summary>
	/// Cached threshold and its square, recomputed only when the sensitivity value changes, so the
	/// per-frame test compares squared distances without a square root.
	/// </summary>
	float _f_triggering_cm = 0f;
	float _f_triggering_cm2 = 0f;
	/// <summary>
	/// The move and release thresholds both read the same sensitivity, compared against distances
	/// converted by Utils.Pixel2CM.
	/// </summary>
	public float f_triggering_cm => PlayerData.Instance.f_sen;

	float _f_triggering_remove_cm = 0f;
	float _f_triggering_remove_cm2 = 0f;
	public float f_triggering_remove_cm => PlayerData.Instance.f_sen;

	/// <summary>
	/// Creates the buffer the first time an ID is seen, raising OnAnyInput, then appends the
	/// position. It raises OnInput when the straight-line distance from the start reaches the
	/// sensitivity. Example: with sensitivity 1, a start at (0,0) and an end at (0.6,0.8) after
	/// conversion give a squared distance of 1.0 &gt;= 1.0, so it fires.
	/// </summary>
	public void AddOrUpdateFrameBuffer(string _ID, Vector2 _v2)
	{
		var buffer = l_buffers.Find(x => x.ID == _ID);
		if(buffer == null)
		{
			buffer = new InputBuffer()
			{
				ID = _ID,
				v2_start = _v2,
				f_startTime = Time.time
			};
			l_buffers.Add(buffer);


            if (OnAnyInput != null)
            {
                OnAnyInput();
            }

        }

        buffer.f_currentTime = Time.time;
		buffer.l_frames.Add(_v2);

		// The end is the position just appended, so the test is always start versus current
		// position, not frame-to-frame movement.
		Vector2 _v2_end = buffer.l_frames[buffer.l_frames.Count - 1];

		Vector2 _v2_start_cm = new Vector2(Utils.Pixel2CM(buffer.v2_start.x), Utils.Pixel2CM(buffer.v2_start.y));
		Vector2 _v2_end_cm = new Vector2(Utils.Pixel2CM(_v2_end.x), Utils.Pixel2CM(_v2_end.y));

		if(_f_triggering_cm != f_triggering_cm)
		{
			_f_triggering_cm = f_triggering_cm;
			_f_triggering_cm2 = _f_triggering_cm * _f_triggering_cm;
		}
		if(Vector2.SqrMagnitude(_v2_start_cm - _v2_end_cm) >= _f_triggering_cm2)
		{
			// Direction uses raw pixels and only its signs matter. Quadrants map diagonally: (+,+)
			// is RIGHT, (+,-) DOWN, (-,+) UP and (-,-) LEFT. For example, a drag of (30,40) pixels
			// is RIGHT.
			Vector2 vec2_direction = _v2_end - buffer.v2_start;

			LogicalInput new_input = new LogicalInput();
			new_input.time = Time.time;
			if(vec2_direction.x > 0f && vec2_direction.y > 0f)
			{
                new_input.direction = MoveDirection.RIGHT;
			}
			else if (vec2_direction.x > 0f && vec2_direction.y < 0f)
            {
				new_input.direction = MoveDirection.DOWN;
			}
			else if (vec2_direction.x < 0f && vec2_direction.y > 0f)
            {
				new_input.direction = MoveDirection.UP;
			}
			else if (vec2_direction.x < 0f && vec2_direction.y < 0f)
            {
				new_input.direction = MoveDirection.LEFT;
			}
			else
            {
				// A zero x or y component leaves the buffer in place with no event, so a later
				// frame can still resolve it.
				return;
            }

			// Removing the buffer ends this gesture; Update only creates a new buffer on a fresh
			// press.
			l_buffers.RemoveAll(x => x.ID == _ID);
			if(OnInput != null)
            {
				OnInput(new_input);
            }
		}
    }

	/// <summary>
	/// Final check when a pointer is released, using the release position rather than the last
	/// recorded frame, so movement that only crosses the threshold on the release frame still
	/// fires. If nothing fires, the buffer is left for Update's sweep to discard.
	/// </summary>
	public void RemoveFrameBufferAt(string _ID, Vector2 _v2)
	{
		InputBuffer buffer = null;
		// AddOrUpdateFrameBuffer reuses an existing entry per ID, so at most one match exists.
		for(int i = l_buffers.Count - 1; i >= 0; i--)
        {
			if(l_buffers[i].ID == _ID)
            {
				buffer = l_buffers[i];
				break;
            }
        }

		if(buffer == null)
        {
			return;
        }

		Vector2 _v2_start_cm = new Vector2(Utils.Pixel2CM(buffer.v2_start.x), Utils.Pixel2CM(buffer.v2_start.y));
		Vector2 _v2_end_cm = new Vector2(Utils.Pixel2CM(_v2.x), Utils.Pixel2CM(_v2.y));

		// Separate cache from the move threshold, though both read the same sensitivity.
		if(_f_triggering_remove_cm != f_triggering_remove_cm)
        {
			_f_triggering_remove_cm = f_triggering_remove_cm;
			_f_triggering_remove_cm2 = _f_triggering_remove_cm * _f_triggering_remove_cm;
        }
		if (Vector2.SqrMagnitude(_v2_start_cm - _v2_end_cm) >= _f_triggering_remove_cm2)
        {
			Vector2 vec2_direction = _v2 - buffer.v2_start;

            LogicalInput new_input = new LogicalInput();
            new_input.time = Time.time;
            if (vec2_direction.x > 0f && vec2_direction.y > 0f)
            {
                new_input.direction = MoveDirection.RIGHT;
            }
            else if (vec2_direction.x > 0f && vec2_direction.y < 0f)
            {
                new_input.direction = MoveDirection.DOWN;
            }
            else if (vec2_direction.x < 0f && vec2_direction.y > 0f)
            {
                new_input.direction = MoveDirection.UP;
            }
            else if (vec2_direction.x < 0f && vec2_direction.y < 0f)
            {
                new_input.direction = MoveDirection.LEFT;
            }
            else
            {
                return;
            }

            l_buffers.RemoveAll(x => x.ID == _ID);
            if (OnInput != null)
            {
                OnInput(new_input);
            }
        }
    }

    public void SelectCells(bool _b)
    {
		b_selectingCell = _b;
    }

	/// <summary>
	/// Entering or leaving two-cell mode clears both slots to the empty marker.
	/// </summary>
	public void SelectTwoCells(bool _b)
    {
		v2_selectedCell_1 = new Vector2(-1f, -1f);
		v2_selectedCell_2 = new Vector2(-1f, -1f);
		b_selectingTwoCells = _b;
    }

	public void addListeners()
    {

    }

	public void removeListeners()
    {

    }

	/// <summary>
	/// Parameterless wrappers over SelectedCell, one per cell of a 4×4 grid (x and y from 0 to 3),
	/// for callers that cannot pass arguments.
	/// </summary>
	public void Select00()
    {
		SelectedCell(0, 0);
	}
	public void Select01()
    {
		SelectedCell(0, 1);
	}
	public void Select02()
    {
		SelectedCell(0, 2);
	}
	public void Select03()
    {
		SelectedCell(0, 3);
	}
	public void Select10()
    {
		SelectedCell(1, 0);
	}
	public void Select11()
    {
		SelectedCell(1, 1);
	}
	public void Select12()
    {
		SelectedCell(1, 2);
	}
	public void Select13()
    {
		SelectedCell(1, 3);
	}
	public void Select20()
    {
		SelectedCell(2, 0);
	}
	public void Select21()
    {
		SelectedCell(2, 1);
	}
	public void Select22()
    {
		SelectedCell(2, 2);
	}
	public void Select23()
    {
		SelectedCell(2, 3);
	}
	public void Select30()
    {
		SelectedCell(3, 0);
	}
	public void Select31()
    {
		SelectedCell(3, 1);
	}
	public void Select32()
    {
		SelectedCell(3, 2);
	}
	public void Select33()
    {
		SelectedCell(3, 3);
	}

	/// <summary>
	/// In two-cell mode, picking an already selected cell clears that slot; otherwise the cell
	/// fills slot 1, then slot 2. With both slots full it restarts at slot 1 and clears slot 2.
	/// Example: picking (0,0), (1,1), then (2,2) leaves slot 1 at (2,2) and slot 2 empty.
	/// OnCellSelected fires for every pick, including deselections and single-cell mode.
	/// </summary>
	public void SelectedCell(int _x, int _y)
    {
        if (b_selectingTwoCells)
        {
            if (v2_selectedCell_1 == new Vector2(_x, _y))
            {
                v2_selectedCell_1 = new Vector2(-1f, -1f);
            }
            else if (v2_selectedCell_2 == new Vector2(_x, _y))
            {
                v2_selectedCell_2 = new Vector2(-1f, -1f);
            }
            else if (v2_selectedCell_1 == new Vector2(-1f, -1f))
            {
                v2_selectedCell_1 = new Vector2(_x, _y);
            }
            else if (v2_selectedCell_2 == new Vector2(-1f, -1f))
            {
                v2_selectedCell_2 = new Vector2(_x, _y);
            }
            else
            {
                v2_selectedCell_1 = new Vector2(_x, _y);
                v2_selectedCell_2 = new Vector2(-1f, -1f);
            }
        }

		if(OnCellSelected != null)
        {
			OnCellSelected(_x, _y);
        }
    }

	/// <summary>
	/// Writes the slot directly without toggling; an _i of 1 targets slot 1 and any other value
	/// targets slot 2.
	/// </summary>
	public void SelectCellByKey(int _x, int _y, int _i)
    {
		if(_i == 1)
        {
			v2_selectedCell_1 = new Vector2(_x, _y);
		}
		else
        {
			v2_selectedCell_2 = new Vector2(_x, _y);
		}

		if(OnCellSelected != null)
        {
			OnCellSelected(_x, _y);
        }
    }

	private void Awake()
	{         
        Instance = this;
        // Stops Unity from also reporting touches as mouse input. Otherwise each touch would get
        // both a finger buffer and a "-1" mouse buffer, and the same swipe could fire twice.
        Input.simulateMouseWithTouches = false;
    }

	void Start()
	{
		addListeners();
	}

	void OnDestroy()
	{
        removeListeners();
        Instance = null;
	}

	void Update()
	{
		// Returning here also skips the sweep, so buffers stay as they were until detection
		// resumes.
		if(d_disableDetection)
        {
			return;
        }

        // Must be emptied each frame before pointers are recorded, or the sweep at the end would
        // keep stale buffers alive.
        l_frameBuffers.Clear();


		// Runs ahead of the gameplay gate, so cell-cursor movement works while play input is
		// blocked. If the gate also passes, one key press raises both this event and OnInput
		// below.
		if(b_selectingCell || b_selectingTwoCells)
        {
			if(Input.GetKeyDown(KeyCode.UpArrow))
            {
				if(OnCellSelected_Movement != null)
                {
					OnCellSelected_Movement(MoveDirection.UP);
                }
            }
			else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
				if(OnCellSelected_Movement != null)
                {
					OnCellSelected_Movement(MoveDirection.DOWN);
                }
            }
			else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
				if(OnCellSelected_Movement != null)
                {
					OnCellSelected_Movement(MoveDirection.LEFT);
                }
            }
			else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
				if(OnCellSelected_Movement != null)
                {
					OnCellSelected_Movement(MoveDirection.RIGHT);
				}
            }
        }


        // Gameplay gate: pointers and arrow keys are processed only while playing, with input and
        // clicks allowed, and with a game view shown.
        if (GameController.Instance.m_state != GameState.Playing || !GameController.Instance.AllowInput() || !UIController.Instance.CanClick()
			|| (UIController.Instance.currentViewEnum != UIView.Game && UIController.Instance.currentViewEnum != UIView.Game_mp))
		{
			return;
		}

	

		if(Input.GetMouseButton(0))
		{
			// Only a press starts a buffer; a held button just continues an existing one.
			if(Input.GetMouseButtonDown(0) || l_buffers.Find(x => x.ID == "-1") != null)
			{
				if(Input.GetMouseButtonDown(0))
				{
					Ray ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
					// A press whose ray through the UI camera hits a physics collider starts no
					// buffer, so the hold is ignored until the button is released and pressed
					// again.
					if (Physics.Raycast(ray) == false)
					{
						l_frameBuffers.Add("-1");
						AddOrUpdateFrameBuffer("-1", Input.mousePosition);
					}
				}
				else
                {
					l_frameBuffers.Add("-1");
					AddOrUpdateFrameBuffer("-1", Input.mousePosition);
                }
			}
		}
		// On the release frame GetMouseButton is false, so "-1" is not listed, and the sweep drops
		// the buffer whatever RemoveFrameBufferAt decides.
		if(Input.GetMouseButtonUp(0))
		{
			RemoveFrameBufferAt("-1", Input.mousePosition);
		}

		// Follows the same rules as the mouse, keyed by fingerId so several fingers are tracked
		// independently.
		for(int i=0;i<Input.touchCount;i++)
		{
			Touch touch = Input.GetTouch(i);

			string _id = touch.fingerId.ToString();

			if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				if(touch.phase == TouchPhase.Began || l_buffers.Find(x => x.ID == _id) != null)
				{
					if(touch.phase == TouchPhase.Began)
                    {
						Ray ray = UICamera.mainCamera.ScreenPointToRay(touch.position);
						if (Physics.Raycast(ray) == false)
						{
							l_frameBuffers.Add(_id);
							AddOrUpdateFrameBuffer(_id, touch.position);
						}
					}
					else
                    {
						l_frameBuffers.Add(_id);
						AddOrUpdateFrameBuffer(_id, touch.position);
                    }
					
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				RemoveFrameBufferAt(touch.fingerId.ToString(), touch.position);
			}
		}

		// Drops buffers not refreshed this frame, such as released pointers and IDs no longer
		// reported.
		for(int i=l_buffers.Count-1;i>=0;i--)
		{
			if(!l_frameBuffers.Contains(l_buffers[i].ID))
			{
				l_buffers.RemoveAt(i);
			}
		}

		// Arrow keys give direct moves and raise OnAnyInput on every press, whereas swipes raise
		// it only when they begin.
		if(Input.GetKeyDown(KeyCode.UpArrow))
		{
			LogicalInput new_input = new LogicalInput();
			new_input.direction = MoveDirection.UP;
			new_input.time = Time.time;

			if(OnInput != null)
			{
				OnInput(new_input);
			}

			if (OnAnyInput != null)
			{
				OnAnyInput();
			}
		}
		else if(Input.GetKeyDown(KeyCode.DownArrow))
		{
			LogicalInput new_input = new LogicalInput();
			new_input.direction = MoveDirection.DOWN;
			new_input.time = Time.time;

			if(OnInput != null)
			{
				OnInput(new_input);
			}

			if (OnAnyInput != null)
			{
				OnAnyInput();
			}
		}
		else if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			LogicalInput new_input = new LogicalInput();
			new_input.direction = MoveDirection.LEFT;
			new_input.time = Time.time;

			if(OnInput != null)
			{
				OnInput(new_input);
			}

			if (OnAnyInput != null)
			{
				OnAnyInput();
			}
		}
		else if(Input.GetKeyDown(KeyCode.RightArrow))
		{
			LogicalInput new_input = new LogicalInput();
			new_input.direction = MoveDirection.RIGHT;
			new_input.time = Time.time;

			if(OnInput != null)
			{
				OnInput(new_input);
			}

			if (OnAnyInput != null)
			{
				OnAnyInput();
			}
		}

		// Debug stress test that raises an AI move on every frame while the tile map timer is at
		// or below zero.
		if(DebugOptions.b_stressTest && GameController.Instance.m_state == GameState.Playing && GameController.Instance.gc_tileMap.f_timer <= 0f)
        {
			var moveRes = GameController.Instance.gc_ai.GetNextBestMove(GameController.Instance.gc_tileMap.self_tileMap, 0, 2, null);

			LogicalInput new_input = new LogicalInput();
			new_input.direction = moveRes;
			new_input.time = Time.time;

			if(OnInput != null)
			{
				OnInput(new_input);
			}
        }
	}

	void LateUpdate()
	{
		// Not affected by d_disableDetection or the gameplay gate. f_timer counts elapsed time and
		// f_totalTimer holds the interval, and starting f_timer at -1 delays the first move until
		// about one second has accumulated. Each move then resets the elapsed time and picks a new
		// interval between 0.2 and 0.7 seconds.
		if(d_autoInput_ai || d_autoInput_random)
        {
			if(f_totalTimer < f_timer)
            {
				// Random input takes precedence when both flags are set; Random.Range(0, 4) yields
				// 0 to 3, which is cast to MoveDirection.
				if(d_autoInput_random)
                {
					MoveDirection randomDir = (MoveDirection)Random.Range(0, 4);
					LogicalInput input = new LogicalInput();
					input.direction = randomDir;
					input.time = Time.time;
					if (OnInput != null)
					{
						OnInput(input);
					}
				}
				else if (d_autoInput_ai)
                {
					var moveRes = GameController.Instance.gc_ai.GetNextBestMove(GameController.Instance.gc_tileMap.self_tileMap, 0, 2, null);

					LogicalInput new_input = new LogicalInput();
					new_input.direction = moveRes;
					new_input.time = Time.time;

					if (OnInput != null)
					{
						OnInput(new_input);
					}
				}
                f_timer = 0f;
				f_totalTimer = Random.Range(0.2f, 0.7f);
			}
			f_timer += Time.deltaTime;
        }
    }

	[ContextMenu("Debug")]
	void d_debug()
    {

    }
}
