/*
 * Drives a menu camera that orbits a target by one-finger drag and zooms by scroll wheel, with
 * drag speed that fades over time. GoToBlacksmith, GoToShop and GoToPrizeBox turn off orbiting and
 * tween a shared percentage from 0 to 1 over 2 s. While orbiting is off, LateUpdate places the
 * camera and a look target on the chosen NPC's paths at that percentage. Return waits a per-NPC
 * delay, then tweens the percentage back to 0 over 1.3 s. ReturnFocus then restores the orbit
 * angles saved on the first orbit frame. The prize box route also opens the chest lid after 2 s
 * and closes it on return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MouseOrbit : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it holds whichever instance woke last.
	/// </summary>
	public static MouseOrbit instance;
	
	public float distance = 5.0f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;
	
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	
	public float distanceMin = .5f;
	public float distanceMax = 15f;

	public float smoothTime = 2f;

	[Header("Orbit Control")]
	public Transform target;

	private float rotationYAxis = 0.0f;
	private float rotationXAxis = 0.0f;

	/// <summary>
	/// Degrees added to the angles each frame, then eased toward zero, which gives the drag its
	/// glide.
	/// </summary>
	private float velocityX = 0.0f;
	private float velocityY = 0.0f;

	private bool isHover;
	private bool playerFocus;

	private bool set;

	/// <summary>
	/// Captured once on the first orbiting frame; SetOriginal puts these back after a return.
	/// </summary>
	private float savedX;
	private float savedY;

	private MenuNPC targetNpc;

	// NPC custom positioning
	[Header("Blacksmith")]
	public Transform bsLookTarget;
	public Transform[] bsMovePath;
	public Transform[] bsLookPath;

	/// <summary>
	/// Position along the NPC paths, from 0 to 1, written only by SlidePercentage from the iTween
	/// value tweens.
	/// </summary>
	private float percentage;

	[Header("Merchant")]
	public Transform shLookTarget;
	public Transform[] shMovePath;
	public Transform[] shLookPath;

	[Header("PrizeBox")]
	public Transform pbLookTarget;
	public Transform[] pbMovePath;
	public Transform[] pbLookPath;
	public Transform chest;
	public Transform lid;

	[Header("Clips")]
	public AudioClip toNpc;
	public AudioClip toPlayer;
	private AudioSource m_audio;

	/// <summary>
	/// Blocks repeat Return calls until ReturnFocus clears it.
	/// </summary>
	private bool returning;
	
	void Awake()
	{
		instance = this;
	}

    void Start()
    {
    	m_audio = GetComponent<AudioSource>();
    	
        var angles = transform.eulerAngles;
        rotationYAxis = angles.y;
        rotationXAxis = angles.x;
        playerFocus = true;
    }

	void LateUpdate ()
	{
		if (playerFocus)
		{
			if (target)
			{
				// Drags count only while Press(true) has been called and exactly one finger is
				// moving.
				if (isHover
				    && Input.touchCount == 1
				    && Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					var touch = Input.GetTouch(0);
					// For example, a 10 px drag adds 10 × 120 × 0.02 = 24 degrees of yaw speed.
					velocityX += touch.deltaPosition.x * xSpeed * 0.02f;
					velocityY += touch.deltaPosition.y * ySpeed * 0.02f;
				}
				
				rotationYAxis += velocityX;
				rotationXAxis -= velocityY;
				rotationXAxis = ClampAngle(rotationXAxis, yMinLimit, yMaxLimit);
			
				Quaternion rotation = Quaternion.Euler(rotationXAxis, rotationYAxis, 0);

				// For example, distance 5 and a scroll of 0.1 gives 4.5, kept within 0.5 to 15.
				distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5, distanceMin, distanceMax);
				Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
				// The camera sits distance units back along the rotated -Z axis from the target.
				Vector3 position = rotation * negDistance + target.position;
			
				transform.rotation = rotation;
				transform.position = position;
				
				// At 60 fps with smoothTime 2, each frame keeps about 97% of the speed.
				velocityX = Mathf.Lerp(velocityX, 0f, Time.deltaTime * smoothTime);
				velocityY = Mathf.Lerp(velocityY, 0f, Time.deltaTime * smoothTime);

				if (!set)
				{
					savedX    = rotationXAxis;
					savedY    = rotationYAxis;
					set = true;
				}
			}
		} else 
		{
			switch (targetNpc)
			{
				case MenuNPC.blacksmith:
					// With no look target assigned the frame is skipped and the camera stays put.
					if (!bsLookTarget)
					{
						return;
					}
					iTween.PutOnPath(gameObject, bsMovePath, percentage);
					iTween.PutOnPath(bsLookTarget, bsLookPath, percentage);
					// The camera faces the point on the look path at the same percentage, so it
					// moves in step with the look target.
					transform.LookAt(iTween.PointOnPath(bsLookPath, percentage));
					break;
				
				case MenuNPC.merchant:
					if (!shLookTarget)
					{
						return;
					}
					iTween.PutOnPath(gameObject, shMovePath, percentage);
					iTween.PutOnPath(shLookTarget, shLookPath, percentage);
					transform.LookAt(iTween.PointOnPath(shLookPath, percentage));
					break;

				case MenuNPC.prizebox:
					if (!pbLookTarget)
					{
						return;
					}
					iTween.PutOnPath(gameObject, pbMovePath, percentage);
					iTween.PutOnPath(pbLookTarget, pbLookPath, percentage);
					transform.LookAt(iTween.PointOnPath(pbLookPath, percentage));
					break;

				default:
					break;
			}
		}
	}

	public static float ClampAngle(float angle, float min, float max)
	{
		// Wraps by 360 at most once before clamping; for example -370 becomes -10, which is inside
		// -20 to 80.
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}

	public void Press(bool state)
	{
		isHover = state;
	}

	void OnDrawGizmos()
	{
		// Only the blacksmith and merchant paths are drawn.
		if (bsLookTarget)
		{
			iTween.DrawPath(bsMovePath, Color.magenta);
			iTween.DrawPath(bsLookPath, Color.cyan);

			Gizmos.color = Color.black;
			Gizmos.DrawLine(transform.position, bsLookTarget.position);
		}
		
		if (shLookTarget)
		{
			iTween.DrawPath(shMovePath, Color.magenta);
			iTween.DrawPath(shLookPath, Color.cyan);

			Gizmos.color = Color.black;
			Gizmos.DrawLine(transform.position, shLookTarget.position);
		}
	}

	public void GoToBlacksmith()
	{
		returning = false;

		targetNpc = MenuNPC.blacksmith;
		Go();
		MainMenu.instance.ShowBlacksmith();

		if (GameDataManager.instance.tutorialProgress == 3)
		{
			GameDataManager.instance.PlayConversation("tutorial/blacksmith", 0);
			PlayerPrefs.SetInt("tutorial_blacksmith", 1);
		}
	}

	public void GoToShop()
	{
		returning = false;

		targetNpc = MenuNPC.merchant;
		Go();
		MainMenu.instance.ShowMerchant();

		if (GameDataManager.instance.tutorialProgress == 4)
		{
			GameDataManager.instance.PlayConversation("tutorial/merchant", 0);
			PlayerPrefs.SetInt("tutorial_merchant", 1);
		}
	}

	public void GoToPrizeBox()
	{
		returning = false;

		targetNpc = MenuNPC.prizebox;
		Go();
	}

	public void Return()
	{
		// The returning flag turns a repeat call into a no-op.
		if (returning) return;

		returning = true;
		switch (targetNpc)
		{
			case MenuNPC.blacksmith:
				StartCoroutine(DelayCamReturn(0));
				break;

			case MenuNPC.merchant:
				MainMenu.instance.AnimateLeaExit();
				// The merchant waits 1 s, after its exit animation has started, before the camera
				// leaves.
				StartCoroutine(DelayCamReturn(1));
				break;

			case MenuNPC.prizebox:
				CloseChest();
				StartCoroutine(DelayCamReturn(0));
				break;

			default:
				break;
		}
	}

	IEnumerator DelayCamReturn(float delay)
	{
		yield return new WaitForSeconds(delay);

		// The prize box has no panel to hide here.
		switch (targetNpc)
		{
			case MenuNPC.blacksmith:
				MainMenu.instance.HideBlacksmith();
				break;

			case MenuNPC.merchant:
				MainMenu.instance.HideMerchant();
				break;

			default:
				break;
		}

		m_audio.PlayOneShot(toPlayer);
		MainMenu.instance.ShowButtons();
		// Kept false so LateUpdate keeps following the paths during the return slide.
		playerFocus = false;

		iTween.Stop(gameObject);
		// Slides from 1 back to 0; when it ends, ReturnFocus hands control back to orbiting.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time", 1.3f,
			"easetype", iTween.EaseType.easeInOutQuad,
			"onupdate", "SlidePercentage",
			"oncomplete", "ReturnFocus"
		));
	}

	private void Go()
	{
		m_audio.PlayOneShot(toNpc);
		MainMenu.instance.HideButtons();
		playerFocus = false;

		// Stops any tween still running on this object, such as a return slide, so two ValueTo
		// tweens do not both write percentage.
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", 2,
			"easetype", iTween.EaseType.easeInOutQuad,
			"onupdate", "SlidePercentage"
		));

		// The 2 s delay matches the length of the approach tween.
		if (targetNpc == MenuNPC.prizebox)
		{
			Invoke("OpenChest", 2);
		}
	}

	void SlidePercentage(float p)
	{
		percentage = p;
	}

	void ReturnFocus()
	{
		playerFocus = true;
		returning = false;
		// Only the angles are restored; the distance keeps its current value.
		SetOriginal();
	}

	void SetOriginal()
	{
		rotationXAxis = savedX;
		rotationYAxis = savedY;
	}

	void OpenChest()
	{
		// open chest
		iTween.RotateTo(lid.gameObject, iTween.Hash(
			"x", -150,
			"time", 0.6f,
			"easetype", iTween.EaseType.easeOutBounce
		));
		iTween.PunchScale(chest.gameObject, iTween.Hash(
			"amount", Vector3.one * 0.9f,
			"time", 1
		));

		// Rewards are built once the lid starts opening.
		PrizeBox.instance.BuildRewards();
	}

	void CloseChest()
	{
		// close chest
		iTween.RotateTo(lid.gameObject, iTween.Hash(
			"x", 180,
			"time", 1f,
			"easetype", iTween.EaseType.easeOutBounce
		));
	}
}
