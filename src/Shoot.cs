/*
 * Runs the catapult shots for both the player and the AI. SetUpAim spawns a bullet in the holder
 * along with an aim marker. Aim then casts a screen point into the scene to place the marker,
 * compute the launch impulse and draw the predicted path with the bullet's LineRenderer.
 * CatapultFire releases the bullet. SetUpAim, Aim and CatapultFire share bulletObj, _aim, _rb,
 * _lr, _offset, _forceApplied and bullet, so a shot must be set up before it can be aimed or
 * launched. While interactable is true, mouse or first-touch input aims for the player. While it
 * is false, Update starts the AIShoot coroutine once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dweiss;
using UnityEngine;
using UnityEngine.UI;

public class Shoot : MonoBehaviour
{
    // AI aiming grid
    [SerializeField] private int xSearch = 3;
    /// <summary>
    /// Sets the grid size GetTargetPoint samples inside AIAim: xSearch columns by ySearch rows, 21
    /// points with the defaults.
    /// </summary>
    [SerializeField] private int ySearch = 7;
    private Camera _cam;

    // AI aiming area and shooter
    [SerializeField] private RectTransform AIAim;
    [SerializeField] private Catapult AIshooter;

    public float time = 0.5f;

    // AI aiming speed
    [SerializeField] private float AIAimSpeed;

    [SerializeField] private Canvas canvas;
    // aiming layerMask
    [SerializeField] private LayerMask building;

    // player shooter

    [SerializeField] private Bullet playerBullet;
    [SerializeField] private Catapult playerShooter;

    [SerializeField] private AudioSource audio;

    // bullet transform ref
    private BombTrigger bulletObj;

    // aim transform ref
    private GameObject _aim;

    // player aim offset
    private Vector3 _offset;

    private Rigidbody _rb;
    // bullet applied force
    private Vector3 _forceApplied;
    // trajectory
    private LineRenderer _lr;

    private Bullet bullet;

    public bool interactable;
    private bool canShoot;
    private bool _ai;

    [SerializeField] private Text dragToTapText;
    /// <summary>
    /// This flag is static, so once any shot has been set up, the drag hint stays hidden for Shoot
    /// objects created later in the same run.
    /// </summary>
    private static bool dragToTap;

    /// <summary>
    /// The call is ignored outside the player's turn. The next press that sets up a shot clears the
    /// flag again.
    /// </summary>
    public void CanShoot()
    {
        if (!interactable)
        {
            return;
        }

        canShoot = true;
    }

    private void Awake()
    {
        _cam = Camera.main;
        // The global time scale is set here, so physics and every Time.deltaTime-based step,
        // including AI aiming, run at this rate.
        Time.timeScale = time;
    }

    public void Init(bool ai)
    {
        _ai = ai;
        // Init always loads the first GameDB bullet into the AI holder as a preview.
        LoadBullet(GameDB.Instance.bullets[0], AIshooter.ballHolder);
        if (dragToTap)
        {
            return;
        }

        dragToTapText.gameObject.SetActive(true);
        dragToTapText.transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    void Update()
    {
        if (!GameManager.Instance.IsPlaying)
        {
            return;
        }

        if (interactable)
        {
            // A press sets up a shot only while _ai is true and CanShoot has armed it. The return
            // skips the held and release checks for that frame.
            if (Input.GetMouseButtonDown(0) && _ai && canShoot)
            {
                SetUpAim(Input.mousePosition, playerShooter.ballHolder, playerBullet);
                canShoot = false;
                return;
            }

            if (Input.GetMouseButton(0))
            {
                Aim(Input.mousePosition, playerShooter);
                return;
            }

            if (Input.GetMouseButtonUp(0))
            {
                Aim(Input.mousePosition, playerShooter);
                Fire();
                return;
            }

            // Touch input is read only when none of the mouse branches above returned this frame.
            if (Input.touchCount <= 0)
            {
                return;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Began && _ai && canShoot)
            {
                SetUpAim(Input.GetTouch(0).position, playerShooter.ballHolder, playerBullet);
                canShoot = false;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Aim(Input.GetTouch(0).position, playerShooter);
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                Aim(Input.GetTouch(0).position, playerShooter);
                Fire();
            }
        }
        else if (!_ai)
        {
            // _ai is set before the coroutine starts, so later frames of the AI turn do not start
            // a second AIShoot.
            _ai = true;
            StartCoroutine(AIShoot());
        }
    }

    // releases the loaded bullet from the catapult
    public void CatapultFire()
    {
        // With no bullet set up, only a leftover aim marker is removed.
        if (bulletObj == null)
        {
            if (_aim)
            {
                Destroy(_aim);
            }

            return;
        }

        var objTransform = bulletObj.transform;

        // Unparenting frees the bullet from the holder so it flies on its own from the launch
        // point of whoever's turn it is.
        objTransform.parent = null;
        objTransform.position = interactable ? playerShooter.startShootPoint.position : AIshooter.startShootPoint.position;
        // Activate is broadcast to the bullet's components, and no receiver is required.
        bulletObj.gameObject.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
        _lr.positionCount = 0;
        _lr.enabled = false;
        // With bulletObj cleared below, Aim and Fire return early until SetUpAim builds a new
        // shot.
        _lr = null;
        // The bullet stops being kinematic so the impulse from the last Aim call can move it.
        // Interpolation smooths the visible flight.
        _rb.isKinematic = false;
        _rb.interpolation = RigidbodyInterpolation.Interpolate;
        _rb.AddForce(_forceApplied, ForceMode.Impulse);
        audio.clip = bullet.startSound;
        audio.Play();
        Destroy(_aim);
        bulletObj = null;
        if (!interactable)
        {
            return;
        }

        // After a player shot, _ai is cleared. This blocks another player setup and lets Update
        // start the AI once interactable turns false. One round is also deducted through
        // BulletSelector.
        _ai = false;
        BulletSelector.Instance.AddBullet(bullet.name, -1);
    }

    private void Fire()
    {
        if (!bulletObj)
        {
            return;
        }

        if (interactable)
        {
            // Fire only calls StartFire on the catapult whose turn it is. It does nothing without
            // a set-up bullet.
            playerShooter.StartFire();
            return;
        }

        AIshooter.StartFire();
    }

    public void Reload(bool isPlayer)
    {
        if (isPlayer)
        {
            // The check uses the last bullet set up, but the bullet loaded is the player's
            // selected one. If the check fails, the first GameDB bullet is shown instead.
            if (BulletSelector.Instance.CanShootThatBullet(bullet.bulletName))
            {
                LoadBullet(playerBullet, playerShooter.ballHolder);
                return;
            }

            LoadBullet(GameDB.Instance.bullets[0], playerShooter.ballHolder);
            return;
        }


        // The AI holder always gets the first GameDB bullet.
        LoadBullet(GameDB.Instance.bullets[0], AIshooter.ballHolder);
    }

    // aiming
    private void Aim(Vector3 cursorPos, Catapult catapult, bool noOffset = false)
    {
        if (!bulletObj)
        {
            return;
        }


        // For the player, the press offset is removed so the drag starts from the holder's screen
        // position, and the whole point is scaled by aimSpeed. For example, with a zero offset,
        // cursor (100,200) and aimSpeed 2, the ray goes through (200,400). The AI passes noOffset
        // and uses its screen points as they are.
        var newRay = noOffset ? _cam.ScreenPointToRay(cursorPos) : _cam.ScreenPointToRay((cursorPos - _offset) * bullet.aimSpeed);
        // get intersection with ground and align to normal
        if (!Physics.Raycast(newRay, out var hit)
            || hit.collider == null)
        {
            // If the ray hits nothing, the marker, force and trajectory keep their previous
            // values.
            return;
        }

        // The marker sits on the hit point and is turned so its up axis follows the surface
        // normal.
        _aim.transform.position = hit.point;
        _aim.transform.up = hit.normal;

        // calculate bullet way
        var direction = _aim.transform.position - catapult.startShootPoint.position;
        // The impulse is the vector to the marker plus bullet.up upward, scaled by force. For
        // example, direction (0,0,10), up 5 and force 2 give (0,10,20).
        _forceApplied = (Vector3.up * bullet.up + direction) * bullet.force;
        // The prediction is given the impulse divided by mass, which is the velocity an impulse
        // gives a body.
        var outputList = _rb.CalculateMovement(
                            catapult.startShootPoint.position - bulletObj.transform.position, bullet.stepCount, 1, _forceApplied / _rb.mass);

        // highlight trajectory
        var listPositions = new List<Vector3>();
        for (var index = 0; index < outputList.Length; index++)
        {
            // Predicted points farther from the launch point than the marker is are dropped, so
            // the drawn line ends near the target.
            if (Vector3.SqrMagnitude(outputList[index] - catapult.startShootPoint.position) > direction.sqrMagnitude)
            {
                continue;
            }

            listPositions.Add(outputList[index]);
        }
        // paint helper
        _lr.positionCount = listPositions.Count + 1;
        // Index 0 is the launch point, which is why positionCount has one extra slot.
        _lr.SetPosition(0, catapult.startShootPoint.position);
        for (var index = 0; index < listPositions.Count; index++)
        {
            _lr.SetPosition(index + 1, listPositions[index]);
        }

        _lr.enabled = true;
        // catapult orientation
        var newRot = Quaternion.LookRotation(direction, Vector3.up);
        // Only the yaw is kept, so the catapult turns horizontally without tilting.
        catapult.transform.rotation = Quaternion.Euler(0f, newRot.eulerAngles.y, 0f);
    }

    // aim for player
    private void SetUpAim(Vector3 cursorPos, Transform ballHolder, Bullet newBullet)
    {
        // The first setup hides the pulsing drag hint for good.
        if (!dragToTap)
        {
            dragToTapText.gameObject.SetActive(false);
            dragToTap = true;
        }

        bullet = newBullet;

        foreach (Transform ball in ballHolder)
        {
            Destroy(ball.gameObject);
        }

        if (_aim)
        {
            Destroy(_aim);
        }

        // The offset is the gap between the press and the holder's screen position. Aim subtracts
        // it, so aiming is relative to wherever the press began.
        _offset = cursorPos - _cam.WorldToScreenPoint(ballHolder.position);
        bulletObj = Instantiate(bullet.bullet, ballHolder.position, ballHolder.rotation,
                                                       ballHolder);
        // The position chosen here is overwritten on the next line, so the marker always starts at
        // the holder.
        _aim = Instantiate(bullet.aim, interactable ? ballHolder.position : cursorPos, Quaternion.identity);
        _aim.transform.position = ballHolder.position;

        _rb = bulletObj.GetComponent<Rigidbody>();
        _lr = bulletObj.GetComponent<LineRenderer>();
        _lr.enabled = false;

        // The bullet stays kinematic and uninterpolated in the holder until CatapultFire releases
        // it.
        _rb.isKinematic = true;
        _rb.interpolation = RigidbodyInterpolation.None;
    }

    // AI role
    private IEnumerator AIShoot()
    {
        // Each wait on IsPlaying pauses the AI whenever play stops.
        yield return new WaitUntil(() => GameManager.Instance.IsPlaying);
        // random cursor position
        var startPos = new Vector3(Screen.width * Random.Range(0.4f, 0.6f), Screen.height * Random.Range(0.1f, 0.3f), 0);
        // The starting cursor is picked at random in the middle 40–60% of the screen width and the
        // lower 10–30% of its height. The bullet comes from GetBulletForDrop with a roll from 0 to
        // 100.
        SetUpAim(startPos, AIshooter.ballHolder, GameDB.Instance.GetBulletForDrop(Random.Range(0,101)));
        yield return new WaitUntil(() => GameManager.Instance.IsPlaying);
        yield return new WaitForSeconds(Random.Range(0.2f, 0.4f));
        // find target
        var aim = GetTargetPoint();
        // Both offset components are in 0..1 and are scaled by 1–5% of the screen width, so the
        // first point lands up and to the right of the target.
        var offset = new Vector3(Random.value, Random.value, 0f);
        var aiming = 0f;
        // aim model (first point + shake radius)
        var firstPoint = aim + offset * (Screen.width * Random.Range(0.01f, 0.05f));

        // This phase ends at 0.8, so the cursor covers about 80% of the way to the first point.
        // With AIAimSpeed 2 at time scale 1, that takes about 0.4 s.
        while (aiming < 0.8f)
        {
            aiming += Time.deltaTime * AIAimSpeed;
            Aim(Vector3.Lerp(startPos, firstPoint, aiming), AIshooter, true);
            yield return null;
            yield return new WaitUntil(() => GameManager.Instance.IsPlaying);
        }
        // aim model end

        aiming = 0f;
        // accurate aim
        var startPoint = _cam.WorldToScreenPoint(_aim.transform.position);

        // The second phase starts from the marker's current screen position and moves to the exact
        // target. Lerp clamps its factor, so the last step lands on the target.
        while (aiming < 1f)
        {
            aiming += Time.deltaTime * AIAimSpeed;
            Aim(Vector3.Lerp(startPoint, aim, aiming), AIshooter, true);
            yield return null;
            yield return new WaitUntil(() => GameManager.Instance.IsPlaying);
        }
        
        // Aims once more at the exact target before the pause and the shot.
        Aim(aim, AIshooter, true);
        //short delay before shooting
        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        yield return new WaitUntil(() => GameManager.Instance.IsPlaying);
        Fire();
    }

    private Vector3 GetTargetPoint()
    {
        var correctPoints = new List<Vector3>();
        // 2d dot grid cramming
        for (var x = 0; x < xSearch; x++)
        {
            for (var y = 0; y < ySearch; y++)
            {
                // Grid cell centres are computed relative to the canvas middle, then scaled and
                // shifted to screen pixels. With width 300 and xSearch 3, columns sit at -150, -50
                // and 50 plus the local x, so the grid starts at the left edge and stops one cell
                // short of the right.
                Vector2 newPoint = new Vector2(AIAim.sizeDelta.x / xSearch * x - AIAim.sizeDelta.x / 2 + AIAim.localPosition.x, 
                    AIAim.sizeDelta.y / ySearch * y - AIAim.sizeDelta.y / 2 + AIAim.localPosition.y) * canvas.scaleFactor 
                                 + new Vector2(Screen.width / 2, Screen.height / 2);
                
                // Only points whose ray hits the building layer within 100 units are kept.
                if (!Physics.Raycast(_cam.ScreenPointToRay(newPoint), out var hit, 100, building))
                {
                    continue;
                }

                correctPoints.Add(newPoint);
            }
        }

        // if correct point find => shoot else random
        if (correctPoints.Count != 0)
        {
            // One valid point is picked at random.
            return correctPoints[Random.Range(0, correctPoints.Count)];
        }

        // With no valid point, a random cell from the same grid is returned, even if it hits
        // nothing.
        Vector2 randomPoint = new Vector2(AIAim.sizeDelta.x / xSearch * Random.Range(0, xSearch) - AIAim.sizeDelta.x / 2 + AIAim.localPosition.x, 
                                        AIAim.sizeDelta.y / ySearch * Random.Range(0, ySearch) - AIAim.sizeDelta.y / 2 + AIAim.localPosition.y) * canvas.scaleFactor
                                    + new Vector2(Screen.width / 2, Screen.height / 2);

        return randomPoint;
    }

    public void SetBullet(Bullet newBullet)
    {
        // The chosen bullet is stored for later player setups and reloads, and a preview is shown
        // in the holder right away.
        playerBullet = newBullet;
        LoadBullet(newBullet, playerShooter.ballHolder);
    }

    private void LoadBullet(Bullet newBullet, Transform holder)
    {
        foreach (Transform ball in holder)
        {
            Destroy(ball.gameObject);
        }

        var bombTrigger = Instantiate(newBullet.bullet, holder);
        var objTransform = bombTrigger.transform;
        // The preview is kinematic and draws no trajectory, so it stays in place until a shot is
        // set up.
        bombTrigger.GetComponent<Rigidbody>().isKinematic = true;
        bombTrigger.GetComponent<LineRenderer>().enabled = false;
        objTransform.localPosition = Vector3.zero;
        objTransform.localRotation = Quaternion.identity;
        bombTrigger.SpawnSmoke();
    }
}
