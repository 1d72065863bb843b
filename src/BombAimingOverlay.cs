/*
 * Draws an aiming line from a bomb ball to the pointer while the mouse button or the first touch
 * is held. On release it explodes that ball at the overlay's position and hides itself. Start
 * builds four Vectrosity lines on one shared two-point list. Update moves the overlay, keeps it
 * within MaxDistance of the ball, writes the ball and overlay screen positions into that list and
 * redraws all four lines each frame. SetAnchorPoint must supply the ball before the first Update,
 * because Update reads it on every press.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Vectrosity;

public class BombAimingOverlay : MonoBehaviour
{
    /// <summary>
    /// Largest world-space distance the overlay may sit from the anchored ball while aiming.
    /// </summary>
    public float MaxDistance;
        
    public Texture2D LineTextureBackground;
    public Texture2D DotTextureBackground;
    public Texture2D DotTextureForeground;

    private VectorLine _ballLineBackground;
    private VectorLine _ballLineForeground;
    private VectorLine _ballPointsBackground;
    private VectorLine _ballPointsForeground;
    private List<Vector2> _linePoints;
    private GameBall _parentGameBall;

    private void Start () 
	{
        // Both points start at (-100, -100) in screen space, which is off-screen, so nothing shows
        // until the first press moves them.
        _linePoints = new List<Vector2>(2);
        _linePoints.Add(new Vector2(-100, -100));
        _linePoints.Add(new Vector2(-100, -100));

        // All four lines are built on _linePoints, and drawDepth 1 to 4 stacks them from the wide
        // textured background line up to the foreground dots.
        _ballLineBackground = new VectorLine("LineBackground" + gameObject.GetInstanceID(), _linePoints, 20.0f, LineType.Continuous, Joins.Weld);
        _ballLineBackground.texture = LineTextureBackground;
        _ballLineBackground.layer = LayerMask.NameToLayer("Default");
        _ballLineBackground.drawDepth = 1;
        _ballLineBackground.textureScale = 1;

        _ballPointsBackground = new VectorLine("PointsBackground" + gameObject.GetInstanceID(), _linePoints, DotTextureBackground, 35, LineType.Points);
        _ballPointsBackground.layer = LayerMask.NameToLayer("Default");
        _ballPointsBackground.drawDepth = 2;

        _ballLineForeground = new VectorLine("LineForeground" + gameObject.GetInstanceID(), _linePoints, 4.0f, LineType.Continuous, Joins.Weld);
        _ballLineForeground.color = Color.white;
        _ballLineForeground.layer = LayerMask.NameToLayer("Default");
        _ballLineForeground.drawDepth = 3;
        
        _ballPointsForeground = new VectorLine("PointsForeground" + gameObject.GetInstanceID(), _linePoints, DotTextureForeground, 25.0f, LineType.Points);
        _ballPointsForeground.color = Color.white;
        _ballPointsForeground.layer = LayerMask.NameToLayer("Default");
        _ballPointsForeground.drawDepth = 4;
    }
	
    private void Update () 
	{
        // Scrolls the background texture two units per second; C# % keeps the sign, so the offset
        // stays in (-1, 0], e.g. Time.time 1.3 gives -2.6 % 1 = -0.6.
        _ballLineBackground.textureOffset = -Time.time * 2 % 1;

        // A held mouse button, or a first touch that is stationary or moving, counts as still
        // aiming.
        if (Input.GetMouseButton(0) || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)))
	    {
            // Update line position
            Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The world point becomes a Vector2 here, so the overlay is placed with z = 0.
            transform.position = mousePosition;

            // Restrict distance for max radius of ball
            var distanceFromBall = Vector2.Distance(_parentGameBall.transform.position, transform.position);

            // The overlay is pulled back toward the ball by the overshoot, e.g. MaxDistance 2 and
            // distance 5 moves it 3 units inward, leaving it exactly 2 away.
            if (distanceFromBall > MaxDistance)
            {
                var vectorBall = new Vector2(_parentGameBall.transform.position.x, _parentGameBall.transform.position.y);
                var vectorMouse = new Vector2(transform.position.x, transform.position.y);

                var direction = vectorBall - vectorMouse;
                direction = direction.normalized;

                direction = direction * (distanceFromBall - MaxDistance);
                transform.position += new Vector3(direction.x, direction.y, 0);
            }

            // Draw line
	        _linePoints[0] = Camera.main.WorldToScreenPoint(_parentGameBall.transform.position);
	        _linePoints[1] = Camera.main.WorldToScreenPoint(transform.position);
        }

        // Release explodes the ball at the clamped overlay position and asks the tutorial to end
        // step 6 one second later.
        if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended)))
        {
            _parentGameBall.ExplodeBombBall(transform.position);

            var bombActionSequence = DOTween.Sequence();
            bombActionSequence.AppendInterval(1);
            bombActionSequence.AppendCallback(() =>
            {
                TutorialManager.Instance.TryEndTutorialStep(6);
            });

            // The points are parked off-screen before the Draw calls below, so this frame's draw
            // clears the line even though the overlay is being deactivated.
            _linePoints[0] = new Vector2(-100, -100);
            _linePoints[1] = new Vector2(-100, -100);
            gameObject.SetActive(false);
        }

        _ballLineBackground.Draw();
        _ballPointsBackground.Draw();
	    _ballLineForeground.Draw();
	    _ballPointsForeground.Draw();
	}

    /// <summary>
    /// GameBall.OnInputClick calls this right after activating the pooled overlay, so the ball is
    /// set before the overlay's next Update.
    /// </summary>
    public void SetAnchorPoint(GameBall parentBall)
    {
        _parentGameBall = parentBall;
    }
}
