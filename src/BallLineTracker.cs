/*
 * Tracks a press-and-drag chain of matching game balls, draws it, and resolves it on release. Each
 * frame Update redraws the line from Reg.Instance.CurrentBallsInLine, starts a line on a press,
 * adds or cuts back balls while dragging, and releases on lift. Four Vectrosity lines share one
 * point list, so clearing or refilling that list changes every layer at once. On release, a line
 * of three or more is queued in a DOTween sequence that kills the balls one by one, may add time
 * and a magic ball, broadcasts start and end messages, and asks for a new wave. The Simulate
 * methods build and release a line without pointer input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;
using Vectrosity;

public class BallLineTracker : MonoBehaviour
{
    public Camera MainCamera;
    public Camera UICamera;
    public TextMeshPro BallCountTextMesh;
    public Texture2D LineTextureBackground;
    public Texture2D DotTextureBackground;
    public Texture2D DotTextureForeground;

    /// <summary>
    /// -1 means no colour is chosen yet; it is reset on each press and release and set from the
    /// first non-magic ball taken.
    /// </summary>
    private int _currentLineColourType = -1;
    /// <summary>
    /// Instance ID of the ball under the pointer at the last check; a change of ID triggers the
    /// backtrack check in the drag step.
    /// </summary>
    private int _currentHoveringGameInstanceID;

    private VectorLine _ballLineBackground;
    private VectorLine _ballLineForeground;
    private VectorLine _ballPointsBackground;
    private VectorLine _ballPointsForeground;

    /// <summary>
    /// Screen-space points passed to all four VectorLines in Start, so the one list drives every
    /// layer.
    /// </summary>
    private List<Vector2> _linePoints;

    private bool _mouseDown;
    private bool _lineDrawingEnabled;

    // Use this for initialization
    void Start()
    {
        _lineDrawingEnabled = true;
        _linePoints = new List<Vector2>();
        // Layers draw back to front by drawDepth 1 to 4: wide textured line, large background
        // dots, thin white line, white foreground dots.
        _ballLineBackground = new VectorLine("LineBackground", _linePoints, 20, LineType.Continuous, Joins.Weld);
        _ballLineBackground.texture = LineTextureBackground;
        _ballLineBackground.layer = LayerMask.NameToLayer(Constants.Layer.Default.ToString());
        _ballLineBackground.drawDepth = 1;
        _ballLineBackground.textureScale = 1f;
        _ballPointsBackground = new VectorLine("PointsBackground", _linePoints, DotTextureBackground, 35, LineType.Points);
        _ballPointsBackground.layer = LayerMask.NameToLayer(Constants.Layer.Default.ToString());
        _ballPointsBackground.drawDepth = 2;
        _ballLineForeground = new VectorLine("LineForeground", _linePoints, 4, LineType.Continuous, Joins.Weld);
        _ballLineForeground.color = Color.white;
        _ballLineForeground.layer = LayerMask.NameToLayer(Constants.Layer.Default.ToString());
        _ballLineForeground.drawDepth = 3;
        _ballPointsForeground = new VectorLine("PointsForeground", _linePoints, DotTextureForeground, 25, LineType.Points);
        _ballPointsForeground.color = Color.white;
        _ballPointsForeground.layer = LayerMask.NameToLayer(Constants.Layer.Default.ToString());
        _ballPointsForeground.drawDepth = 4;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before the running and cutscene check, so the line keeps being redrawn from the
        // current list even while input is ignored.
        UpdateBallLineDrawing();
        if (!Reg.Instance.GameRunning || Reg.Instance.GameCutscene) return;
        // Scrolls the line texture; C# % keeps the sign of the dividend, so at Time.time 1.3 the
        // offset is -2.6 % 1 = -0.6, and it stays within (-1, 0].
        _ballLineBackground.textureOffset = -Time.time * 2 % 1;
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            _mouseDown = true;
            // A bomb tap leaves no line to release, so each press starts without a colour.
            _currentLineColourType = -1;
            var entity = UnityHelper.FindEntityRayCastNonAlloc(
                MainCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100,
                Constants.Layer.Default.ToString(), Constants.Tags.GameBall.ToString());
            if (entity != null && entity.CompareTag(Constants.Tags.GameBall.ToString()))
            {
                GameBall gameBall = entity.GetComponent<GameBall>();
                if (gameBall.IsInteractable())
                {
                    // The argument is one more than the current line length, which is the 1-based
                    // position this ball takes.
                    gameBall.OnInputClick(Reg.Instance.CurrentBallsInLine.Count + 1);
                    _currentHoveringGameInstanceID = entity.GetInstanceID();
                    UpdateBallCountText();
                    // A magic first ball leaves the colour unset, so the next non-magic ball
                    // decides it.
                    if (gameBall.GetBallType() != BallType.Magic)
                    {
                        _currentLineColourType = gameBall.GetBallType();
                    }
                }
            }
        }

        // A line whose colour is Bomb takes no further balls, but it is still released below.
        if (_mouseDown && Reg.Instance.CurrentBallsInLine.Count > 0 && _currentLineColourType != BallType.Bomb)
        {
            RaycastHit2D hit;

            var entity = UnityHelper.FindEntityRayCastNonAlloc(
                MainCamera.ScreenToWorldPoint(Input.mousePosition), Vector3.zero, 50, 
                Constants.Layer.Default.ToString(), Constants.Tags.GameBall.ToString());

            Debug.DrawRay(MainCamera.ScreenToWorldPoint(Input.mousePosition), Vector3.zero * 100, Color.red);

            if (entity != null && entity.CompareTag(Constants.Tags.GameBall.ToString()))
            {
                var gameBallLastInList = Reg.Instance.CurrentBallsInLine.Last();
                var newHitBall = entity.GetComponent<GameBall>();
                // When the pointer reaches a different ball, MouseBacktrackedOverLine cuts the
                // line back if that ball is already in it.
                if (newHitBall.GetInstanceID() != _currentHoveringGameInstanceID)
                {
                    MouseBacktrackedOverLine(newHitBall);
                }
                _currentHoveringGameInstanceID = newHitBall.GetInstanceID();
                var ballAlreadyAdded = Reg.Instance.CurrentBallsInLine.Any(q => q.GetInstanceID() == newHitBall.GetInstanceID());

                if (ballAlreadyAdded == false)
                {
                    // Cannot detect directly between two balls due to 2D size, this is rather a workaround
                    // Disable Balls line checking range
                    gameBallLastInList.GetComponent<CircleCollider2D>().enabled = false;
                    // The linecast returns the first Default-layer collider between the two
                    // centres; with the last ball's collider off, that is either the hovered ball
                    // or another ball lying between them.
                    hit = Physics2D.Linecast(gameBallLastInList.transform.position, newHitBall.transform.position, 1 << LayerMask.NameToLayer(Constants.Layer.Default.ToString()));
                    Debug.DrawLine(gameBallLastInList.transform.position, newHitBall.transform.position, Color.green, 2);
                    if (hit.collider != null)
                    {
                        GameBall gameBallHit = hit.collider.gameObject.GetComponent<GameBall>();
                        // An uncoloured line takes its colour from the first non-magic ball joined
                        // to it.
                        if (gameBallHit.GetBallType() != BallType.Magic && _currentLineColourType == -1)
                        {
                            _currentLineColourType = gameBallHit.GetBallType();
                        }
                        if ((gameBallHit.GetBallType() == _currentLineColourType || gameBallHit.GetBallType() == BallType.Magic) || _currentLineColourType == -1)
                        {
                            // Don't allow more than one ball to be added with each frame update
                            if (gameBallHit.GetInstanceID() == newHitBall.GetInstanceID() && newHitBall.IsInteractable())
                            {
                                Reg.Instance.CurrentBallsInLine.Add(gameBallHit);
                                gameBallHit.OnInputEnter(Reg.Instance.CurrentBallsInLine.Count);
                                gameBallLastInList.OnInputExit();
                                UpdateBallCountText();
                            }
                        }
                    }
                    // Re-enabled Balls ray checking range
                    gameBallLastInList.GetComponent<CircleCollider2D>().enabled = true;
                }
            }

        }

        // A lift with an empty line does nothing; otherwise the last ball's x and y become the
        // release position.
        if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            if (Reg.Instance.CurrentBallsInLine.Count > 0)
            {
                OnInputReleased(new Vector2(Reg.Instance.CurrentBallsInLine.Last().transform.position.x, Reg.Instance.CurrentBallsInLine.Last().transform.position.y));
            }
        }
    }

    /// <summary>
    /// Resets press and colour state, destroys the line when it is long enough, and always empties
    /// the line, its points and the count text before returning.
    /// </summary>
    private void OnInputReleased(Vector2 releasePosition, bool wasSimulatedTouchEvent = false)
    {
        _mouseDown = false;
        _currentLineColourType = -1;
        // This length comes from GameManager; under 3 the balls only return to their default
        // state.
        var ballsInLineLength = GameManager.Instance.GetTotalNumberOfBallsInLine();

        if (ballsInLineLength < 3)
        {
            foreach (var ball in Reg.Instance.CurrentBallsInLine)
            {
                ball.SetBallStateDefault();
            }
        }
        else
        {
            var killSequence = DOTween.Sequence();
            // Kill spacing shrinks with length: 6 balls give 0.2 - 0.1 = 0.1 s each, and 9 or more
            // reach the 0.05 s floor.
            var ballKillTime = 0.2f - (Reg.Instance.CurrentBallsInLine.Count / 60f);
            ballKillTime = Mathf.Clamp(ballKillTime, 0.05f, 0.2f);

            var magicBallsInLine = 0;
            var currentBalls = 0;
            // Each ball becomes non-interactable at once and gets its own interval and kill
            // callback, so balls die in line order; every callback captures its ball, because the
            // list is cleared before the sequence plays.
            foreach (var ball in Reg.Instance.CurrentBallsInLine)
            {
                var ballRef = ball;
                if (ball.GetBallType() == BallType.Magic)
                {
                    magicBallsInLine++;
                }
                else
                {
                    currentBalls++;
                }
                ball.SetInteractable(false);
                killSequence.AppendInterval(ballKillTime);
                killSequence.AppendCallback(() => ballRef.SetBallKilled(false, true));
            }

            if (magicBallsInLine > 0)
            {
                // Each magic ball adds one second per non-magic ball: 4 normal and 2 magic balls
                // add 8.
                var numberOfSeconds = currentBalls * magicBallsInLine;
                Messenger.Broadcast(Constants.Messages.Level_GameTime_Added.ToString(),
                    new GenericMessage { IntValue = numberOfSeconds });
            }

            // Magic balls are now created independent of the total number of balls destroyed.
            if (ballsInLineLength >= Reg.Instance.NumberOfBallsToCreateMagic)
            {
                killSequence.AppendCallback(() => GameManager.Instance.CreateMagicBall(releasePosition));
            }

            // Small intervals place the end broadcast and the new wave after the kills and
            // magic-ball creation.
            killSequence.AppendInterval(0.001f);
            killSequence.AppendCallback(() => Messenger.Broadcast(Constants.Messages.Balls_Line_Destroyed_Ended.ToString(),
                new BallLineDestroyedMessage { NumberBallsDestroyed = ballsInLineLength, LastBallDestroyedPosition = releasePosition, WasSimulatedTouchEvent = wasSimulatedTouchEvent }));

            // Tutorial conditions are read now, while the line list is still full.
            if (Reg.Instance.Tutorial_Enabled && Reg.Instance.TutorialStep == 1 && Reg.Instance.CurrentBallsInLine.Count >= 3)
            {
                killSequence.AppendInterval(1.5f);
                killSequence.AppendCallback(() => TutorialManager.Instance.TryEndTutorialStep(2));
            }
            if (Reg.Instance.Tutorial_Enabled && Reg.Instance.TutorialStep == 3)
            {
                if (Reg.Instance.CurrentBallsInLine.Any(q => q.GetBallType() == BallType.Magic))
                {
                    killSequence.AppendInterval(1.5f);
                    killSequence.AppendCallback(() => TutorialManager.Instance.TryEndTutorialStep(4));
                }
            }

            killSequence.AppendInterval(0.0001f);
            killSequence.AppendCallback(() => GameManager.Instance.CreateNewBallWave());
            // Inserted at time 0, so the started message goes out before the first kill.
            killSequence.InsertCallback(0f, () => Messenger.Broadcast(Constants.Messages.Balls_Line_Destroyed_Started.ToString(),
                new BallLineDestroyedMessage { NumberBallsDestroyed = ballsInLineLength, LastBallDestroyedPosition = releasePosition, WasSimulatedTouchEvent = wasSimulatedTouchEvent}));
            killSequence.Play();
        }

        // Runs for every release, so balls awaiting their queued kill also return to default state
        // now.
        foreach (var ball in Reg.Instance.CurrentBallsInLine)
        {
            ball.SetBallStateDefault();
        }

        Reg.Instance.CurrentBallsInLine.Clear();
        _linePoints.Clear();
        BallCountTextMesh.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the shared points from ball world positions in screen space; while drawing is
    /// disabled the list is emptied and no Draw call runs.
    /// </summary>
    private void UpdateBallLineDrawing()
    {
        _linePoints.Clear();
        if (_lineDrawingEnabled)
        {
            foreach (var ball in Reg.Instance.CurrentBallsInLine)
            {
                _linePoints.Add(MainCamera.WorldToScreenPoint(ball.transform.position));
            }
            _ballLineBackground.Draw();
            _ballPointsBackground.Draw();
            _ballLineForeground.Draw();
            _ballPointsForeground.Draw();
        }
    }

    /// <summary>
    /// Does nothing on an empty line; otherwise shows the count beside the last ball and plays the
    /// enter sound.
    /// </summary>
    private void UpdateBallCountText()
    {
        if (Reg.Instance.CurrentBallsInLine.Count == 0)
        {
            return;
        }
        if (BallCountTextMesh.gameObject.activeInHierarchy == false)
        {
            BallCountTextMesh.gameObject.SetActive(true);
        }
        BallCountTextMesh.text = Convert.ToString(GameManager.Instance.GetTotalNumberOfBallsInLine());
        var pos = (Vector2)Reg.Instance.CurrentBallsInLine.Last().transform.position;

        // Pitch rises 0.05 per ball: a 5-ball line plays at 1.2.
        MasterAudio.PlaySound("ball_input_enter", 0.6f, 1f + (Reg.Instance.CurrentBallsInLine.Count - 1) * 0.05f);
        BallCountTextMesh.transform.position = new Vector3(pos.x + 0.32f, pos.y);
        // Killing the running tween lets each update restart the 0.32 rise over 0.4 s from the new
        // position before the text hides.
        BallCountTextMesh.transform.DOKill();
        BallCountTextMesh.transform.DOMoveY(0.32f, 0.4f).SetRelative().OnComplete(() => BallCountTextMesh.gameObject.SetActive(false));
    }

    /// <summary>
    /// For a line A, B, C, D with the pointer back on B: index 1, C and D are reset and removed,
    /// and B gets OnInputEnter(2).
    /// </summary>
    private void MouseBacktrackedOverLine(GameBall gameBall)
    {
        _currentHoveringGameInstanceID = gameBall.GetInstanceID();
        var alreadyExists = Reg.Instance.CurrentBallsInLine.Any(q => q.GetInstanceID() == gameBall.GetInstanceID());
        if (alreadyExists)
        {
            var ballIndex = Reg.Instance.CurrentBallsInLine.IndexOf(gameBall);

            List<GameBall> removingBalls = new List<GameBall>();
            removingBalls.AddRange(Reg.Instance.CurrentBallsInLine.Skip(ballIndex + 1));
            gameBall.OnInputEnter(Reg.Instance.CurrentBallsInLine.Count - removingBalls.Count);

            foreach (var ball in removingBalls)
            {
                ball.SetBallStateDefault();
                Reg.Instance.CurrentBallsInLine.Remove(ball);
            }

            UpdateBallCountText();

            // If only one magic ball remains, the colour is cleared so any colour may follow.
            if (Reg.Instance.CurrentBallsInLine.Count == 1 &&
                Reg.Instance.CurrentBallsInLine.FirstOrDefault().GetBallType() == BallType.Magic)
            {
                _currentLineColourType = -1;
            }
        }
    }

    /// <summary>
    /// Clears the drawn line.
    /// </summary>
    public void ForceClearDrawingLine()
    {
        // Draws the emptied list; the next Update refills it from CurrentBallsInLine while drawing
        // is enabled.
        _linePoints.Clear();
        _ballLineBackground.Draw();
        _ballPointsBackground.Draw();
        _ballLineForeground.Draw();
        _ballPointsForeground.Draw();
    }

    /// <summary>
    /// Appends a ball with no pointer input; clearing _mouseDown keeps Update's drag step off, and
    /// drawing stays off until the simulated release.
    /// </summary>
    public void SimulateFingerDragging(GameBall ball)
    {
        _mouseDown = false;
        _lineDrawingEnabled = false;
        Reg.Instance.CurrentBallsInLine.Add(ball);
        ball.OnInputExit();
    }

    /// <summary>
    /// Releases as a simulated touch, a flag carried into both line-destroyed messages.
    /// </summary>
    public void SimulateFingerReleased(Vector2 releasePosition)
    {
        _lineDrawingEnabled = true;
        OnInputReleased(releasePosition, true);
    }
}
