using UnityEngine;
using System.Collections.Generic;

// This class will determine if Brush has been pressed.
public class PlayerControls : MonoBehaviour {
    public GameManager gameManager;
    public PlayerGUI playerGUI;
    public string targetTag;
    public LayerMask drawMask;
    public float inputThrottle = 0.25f;
    public int mouseDirSamples = 5;
    private List<Vector2> mouseDirs;
    private Ray ray;
    private RaycastHit hit;
    private Vector2 mouseDir;
    private float mouseVelocity;
    private float lastInput;
    private BrushControl brushControl;
    private bool input;
    private bool paused;
    private float xPauseSize;
    private float yPauseSize;
    
    /// <summary>
    /// Pausing also ends any stroke in progress. Update returns early while paused, so it would
    /// never see the button release.
    /// </summary>
    public void SetPaused(bool pause) {
        paused = pause;
        if (pause) {
            EndInput();
        }
    }

    public float GetMouseVelocity() {
        return mouseVelocity;
    }

	// Use this for initialization
	void Start () {
        hit = new RaycastHit();
        mouseDir = new Vector2(0, 0);
        brushControl = gameObject.GetComponent<BrushControl>();
        mouseDirs = new List<Vector2>();

        // These values are cached, because the code executes within Update()
        xPauseSize = 100.0f;
        yPauseSize = 100.0f;
	}
	
	// Update is called once per frame
	void Update () {
        if (paused) {
            return;
        }

        if (gameManager.GetCanDraw()) {
            Vector3 pos = Input.mousePosition;
            // Flips y so the origin is top-left. Input is skipped only when both x and y are
            // within 100 pixels, which is a square in the top-left corner.
            pos.y = Screen.height - pos.y;
            if (pos.x > xPauseSize || pos.y > yPauseSize) {
                // Press
                if (Input.GetMouseButtonDown(0) && playerGUI.PosOffGUI(Input.mousePosition)) {
                    BeginInput();
                }

                // Hold/draw
                if (Input.GetMouseButton(0)) {
               
                    // We operate drawing only in the drawing area.
                    if (playerGUI.PosOffGUI(Input.mousePosition) && playerGUI.PosInDrawingArea(Input.mousePosition)) {
                        // This hack was added for sliding the finger and continuing to paint even after being out of drawing area range.
                        if (!input) {
                            BeginInput();
                        }
                        
                        mouseDir.x = Input.GetAxis("Mouse X");
                        mouseDir.y = Input.GetAxis("Mouse Y");
                    
                        // We sample the last couple of mouse deltas and need to remove the ones over what the user wants.
                        mouseDirs.Add(mouseDir);
                        // Keeps at most mouseDirSamples of the newest deltas. With 5, the sixth
                        // add drops the oldest.
                        if (mouseDirs.Count > mouseDirSamples) {
                            mouseDirs.RemoveAt(0);
                        }

                        playerGUI.SetDisplayDrawingArea(false);

                        mouseVelocity = mouseDir.magnitude;

                        ray = Camera.main.ScreenPointToRay (Input.mousePosition);
                        
                        // The brush moves and the game manager hears of it only for hits within
                        // 100 units, on drawMask layers, whose tag equals targetTag.
                        if (Physics.Raycast (ray, out hit, 100, drawMask) && hit.collider.tag == targetTag) {
                            // We added the below, because in OS X there are mouse_x and mouse_y, but no mouse_z, so our delta could never be
                            // zero, because it would return a null and not 0 deltas x and y.
                            if (mouseVelocity > 0) {
                                brushControl.SetDirection (GetMouseDir ());
                                brushControl.SetMoving (true);
                            } else {
                                brushControl.ResetDirection ();
                                brushControl.SetMoving (false);
                            }

                            brushControl.SetPosition(hit.point + Vector3.up * 0.25f);

                            // Only broadcast inputs after a certain amount of time.
                            if(lastInput + inputThrottle < Time.time) {
                                gameManager.OnInput(hit);

                                lastInput = Time.time;
                            }
                        }
                    } else if (!playerGUI.PosInDrawingArea(Input.mousePosition) && playerGUI.PosOffGUI(Input.mousePosition)) {
                        // Cancel Input.  We are trying to hold and bring up the
                        // drawing area.
                        EndInput();

                        // Display Drawing area
                        playerGUI.SetDisplayDrawingArea(true);
                    }
                }
            }

            // Release
            if (Input.GetMouseButtonUp(0)) {
                // This check sits outside the corner test, so a release anywhere ends the stroke.
                EndInput();
            }
        }
	}

    /// <summary>
    /// Adds the sampled deltas onto this frame's delta and returns a unit vector, so only the
    /// direction matters. A zero sum gives a zero vector.
    /// </summary>
    public Vector2 GetMouseDir() {
        for (int i = 0; i < mouseDirs.Count; i++) {
            mouseDir += mouseDirs[i];
        }

        return mouseDir.normalized;
    }

    private void BeginInput() {
        // Call this when input has begun once.
        gameManager.InputStart();
        brushControl.Hide(false);
                        
        input = true;
    }

    private void EndInput() {
        // Call this when input has totally stopped.
        mouseDirs.Clear();

        mouseDir = Vector2.zero;

        input = false;
        // Stop handling drawing.
        brushControl.Hide(true);
        
        // Stop handling game state stuff.
        gameManager.InputEnd();
    }
}
