/*
 * Drives a target object and a third-person orbit camera from a joystick and touch gestures.
 * OnEnter must run first, since it stores the joystick, target and camera that later steps read.
 * Stick axes become a world yaw in m_YawRadian, and OnUpdate turns and moves the target toward it.
 * Touch swipes and pinches change a target yaw, pitch and distance that OnCamera eases the camera
 * onto. Restore, Serialize and Deserialize set those values from restoreData or PlayerPrefs, and
 * onFree is a separate keyboard-and-mouse fly path with its own angles and position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace BradeMex
{
	public class ThirdPerson : ThirdPersonData , IController
	{
		/// <summary>
		/// Unit horizontal heading derived from m_YawRadian; OnMove treats x as world x and y as
		/// world z.
		/// </summary>
		protected Vector2 m_forward;
		protected float m_YawRadian;

		protected Joystick m_joystick;
		protected GameObject m_Target;
		protected Camera m_mainCamera;

		internal float min_pitch;
		internal float max_pitch;

		internal float min_distance;
		internal float max_distance;


		/// <summary>
		/// Copy of the constructor's speeds, angles, distance and height; the parameterless Restore
		/// returns the camera to these values.
		/// </summary>
		public ThirdPersonData restoreData = new ThirdPersonData();

		protected bool m_isSmooth = true;

		protected float m_fingerDistance;
		protected bool m_isCollision;

		/// <summary>
		/// Accumulated degrees and the last camera position for onFree, which keeps both angles
		/// within -180..180.
		/// </summary>
		protected float m_fressYaw;
		protected float m_freePitch;
		protected Vector3 m_freePosition;
		protected bool m_freeInit;
		protected bool m_freeAdjust;
		protected bool m_freeCamera;

		/// <summary>
		/// Distance saved when a swipe pushes pitch to max_pitch; while m_isLimit is set, pitch is
		/// frozen, vertical swipes zoom, and onZoom uses this value to leave that mode.
		/// </summary>
		private float m_limitDistance;
		private bool m_isLimit;

		private int m_layermask;
		private bool m_isRefresh;

		/// <summary>
		/// Values the camera eases toward; touch input, Restore and Deserialize write them, and
		/// OnCamera moves m_CameraYawDegree, m_CameraPitchDegree and m_Distance onto them.
		/// </summary>
		protected float m_targetYaw;
		protected float m_targetPitch;
		protected float m_targetDistance;
		/// <summary>
		/// Clearance in world units kept between the camera and a ray hit or the ground below it.
		/// </summary>
		private float m_terrainOffset = 0.2f;

		/// <summary>
		/// SmoothDamp velocities for yaw (x), pitch (y) and distance (z); they persist across
		/// frames so easing stays continuous.
		/// </summary>
		private Vector3 m_Velocity = Vector3.zero;

		protected bool m_rotateTarget = true;

		/// <summary>
		/// Each setting goes into both the live fields and restoreData; m_limitDistance starts at
		/// max_distance, and the target yaw, pitch and distance are not set here.
		/// </summary>
		protected ThirdPerson(bool smooth, float moveSpeed, float rotateSpeed, float cameraSpeed
			, float yawDegree, float pitchDegree
			, float minPitch, float maxPitch
			, float distance, float minDistance, float maxDistance
			, float height)
		{
			m_isSmooth = smooth;

			restoreData.m_MoveSpeed = m_MoveSpeed = moveSpeed;
			restoreData.m_RotateSpeed = m_RotateSpeed = rotateSpeed;
			restoreData.m_CameraSpeed = m_CameraSpeed = cameraSpeed;
			restoreData.m_CameraYawDegree = m_CameraYawDegree = yawDegree;
			restoreData.m_CameraPitchDegree = m_CameraPitchDegree = pitchDegree;
			restoreData.m_Distance = m_Distance = distance;
			restoreData.m_Vertical = m_Vertical = height;

			min_pitch = minPitch;
			max_pitch = maxPitch;

			min_distance = minDistance;
			max_distance = maxDistance;

			m_limitDistance = max_distance;
		}

		public Vector2 forward
		{
			get { return m_forward; }
		}

		public bool isFree
		{
			get { return m_freeCamera; }
		}

		public virtual void OnEnter(Joystick joystick, params object[] args)
		{
			m_joystick = joystick;

			m_Target = joystick.Target;
			m_mainCamera = joystick.MainCamera;

			OnRefresh();

			// layer
			m_layermask = 1 << LayerMask.NameToLayer("ground") | 1 << LayerMask.NameToLayer("camera");
		}

		public virtual void OnExit(Joystick joystick)
		{
			m_joystick = null;
			m_Target = null;
		}

		public virtual void OnBegin(Joystick joystick, float fX, float fY)
		{
			// Stick axes are relative to the camera, so the camera yaw is added to get a world
			// yaw; yaw runs from +z toward +x, so sin gives x and cos gives z, and yaw 0 faces +z.
			m_YawRadian = CalculateYawRadian(fX, fY);
			m_YawRadian += m_CameraYawDegree * Mathf.Deg2Rad;

			m_forward = new Vector2(Mathf.Sin(m_YawRadian), Mathf.Cos(m_YawRadian));
		}

		public virtual void OnControl(Joystick joystick, float fX, float fY)
		{
			m_YawRadian = CalculateYawRadian(fX, fY);
			m_YawRadian += m_CameraYawDegree * Mathf.Deg2Rad;
			m_forward = new Vector2(Mathf.Sin(m_YawRadian), Mathf.Cos(m_YawRadian));
		}

		public virtual void OnEnd(Joystick joystick, float fX, float fY)
		{
			// Resets m_YawRadian to the target's actual facing rather than the last stick angle,
			// and flags a camera refresh.
			OnRefresh();
			m_forward = new Vector2(Mathf.Sin(m_YawRadian), Mathf.Cos(m_YawRadian));
		}

		public virtual void OnUpdate(Joystick joystick, float deltaTime)
		{
			// Touch input runs first so any new target angles are in place before the camera
			// update at the end.
			bool isTouch = OnTouch(joystick, deltaTime, m_CameraSpeed);

			if (OnAuthorize())
			{
				Vector2 forward = m_forward;

				if (m_rotateTarget)
				{
					float targetYawRadian = GetYawRadian();
					float deltaYaw = m_YawRadian - targetYawRadian;

					// Shifts the stick yaw by a full turn so the difference takes the short way;
					// stick 170° against target -170° gives 340°, so the stick yaw becomes -190°
					// and the difference -20°.
					if (Mathf.Abs(deltaYaw) > Mathf.PI)
					{
						m_YawRadian += m_YawRadian > 0.0f ? -Mathf.PI * 2.0f : Mathf.PI * 2.0f;
						deltaYaw = m_YawRadian - targetYawRadian;
					}

					// Turns only when more than 10° off, by at most m_RotateSpeed*deltaTime
					// radians so it never overshoots; 100 and 0.02 s cap the step at 2 rad.
					if (Mathf.Abs(deltaYaw) > Mathf.Deg2Rad * 10)
					{
						float step = Mathf.Min(m_RotateSpeed * deltaTime, Mathf.Abs(deltaYaw));
						targetYawRadian += deltaYaw > 0.0f ? step : -step;

						if (m_Target != null && joystick.Touched)
						{
							Vector2 targetForward = new Vector3(Mathf.Sin(targetYawRadian), Mathf.Cos(targetYawRadian));
							m_isRefresh = true;
							OnRotate(targetForward);

							// When a camera finger also moved this frame, the target walks along
							// its newly turned facing instead of the stick heading.
							if (isTouch)
							{
								forward = targetForward;
							}
						}
					}
				}

				if (joystick.Touched)
				{
					m_isRefresh = true;
					OnMove(forward, m_MoveSpeed * deltaTime);
				}
			}

			// True while the camera is still easing toward its targets; the 0.0001 tolerance ends
			// updates once SmoothDamp settles.
			bool isMove = Mathf.Abs(m_targetDistance - m_Distance) > 0.0001f ||
				Mathf.Abs(m_targetYaw - m_CameraYawDegree) > 0.0001f ||
				Mathf.Abs(m_targetPitch - m_CameraPitchDegree) > 0.0001f;

			if (isTouch || m_isRefresh || isMove)
			{
				m_isRefresh = false;
				OnCamera(joystick);
			}
		}

		public virtual void OnCamera(Joystick joystick)
		{
			if (m_mainCamera != null)
			{
				// Shifts the current yaw by a full turn so easing goes the short way; current -170
				// and target 170 make the current 190.
				if (m_targetYaw - m_CameraYawDegree > 180.0f)
				{
					m_CameraYawDegree += 360.0f;
				}
				else if (m_targetYaw - m_CameraYawDegree < -180.0f)
				{
					m_CameraYawDegree -= 360.0f;
				}

				if (m_isSmooth)
				{
					m_CameraYawDegree = Mathf.SmoothDamp(m_CameraYawDegree, m_targetYaw, ref m_Velocity.x, m_smoothTime);
					m_CameraPitchDegree = Mathf.SmoothDamp(m_CameraPitchDegree, m_targetPitch, ref m_Velocity.y, m_smoothTime);
					m_Distance = Mathf.SmoothDamp(m_Distance, m_targetDistance, ref m_Velocity.z, m_smoothTime);
				}
				else
				{
					m_CameraYawDegree = m_targetYaw;
					m_CameraPitchDegree = m_targetPitch;
					m_Distance = m_targetDistance;
				}

				float yawRadian = m_CameraYawDegree * Mathf.Deg2Rad;
				float pitchRadian = m_CameraPitchDegree * Mathf.Deg2Rad;

				// Unit vector from the look point toward the camera; pitch above 90° flips the
				// horizontal part, so yaw 0 and pitch 140° give about (0, 0.64, -0.77), above the
				// look point on its -z side.
				Vector3 forward = new Vector3(Mathf.Cos(pitchRadian) * Mathf.Sin(yawRadian)
					, Mathf.Sin(pitchRadian)
					, Mathf.Cos(pitchRadian) * Mathf.Cos(yawRadian));

				Vector3 left = new Vector3(Mathf.Sin(yawRadian), 0.0f, Mathf.Cos(yawRadian));

				Vector3 targetPosition = m_Target.transform.position + Vector3.up * m_Vertical + left * m_Horizontal;
				Vector3 cameraPosition = targetPosition + forward * m_Distance;

				// collision camera
				RaycastHit[] hitAll = Physics.RaycastAll(targetPosition, forward, max_distance, m_layermask);
				m_isCollision = false;
				RaycastHit hit = new RaycastHit();

				foreach (var item in hitAll)
				{
					if (item.distance < m_Distance) // collision
					{
						if (m_isCollision) // no first
						{
							if (hit.distance > item.distance)
							{
								hit = item;
							}
						}
						else
						{
							m_isCollision = true;
							hit = item;
						}
					}
				}

				if (m_isCollision)
				{
					cameraPosition = hit.point;
					cameraPosition.y += m_terrainOffset;
				}

				// Then keeps the camera at least m_terrainOffset above the ground height sampled
				// at its x and z.
				float height = UT_Utility.Helper.GetHeight("ground", cameraPosition.x, cameraPosition.z);

				if (cameraPosition.y - height < m_terrainOffset)
				{
					cameraPosition.y = height + m_terrainOffset;
				}

				// The camera looks along -forward, back at the look point.
				m_mainCamera.transform.forward = -forward;
				m_mainCamera.transform.position = cameraPosition;
			}
		}

		protected virtual void OnMove(Vector2 forward, float step)
		{
			if (m_Target != null)
			{
				// Moves on the ground plane only; the target's height is not changed here.
				m_Target.transform.position += new Vector3(forward.x, 0.0f, forward.y) * step;
			}
		}

		protected virtual void OnRotate(Vector2 forward)
		{
			if (m_Target != null)
			{
				m_Target.transform.forward = new Vector3(forward.x, 0.0f, forward.y);
			}
		}

		public virtual bool OnAuthorize()
		{
			return m_mainCamera != null;
		}

		public virtual void OnOpen()
		{
			OnRefresh();
		}

		public virtual void OnClose()
		{

		}

		public virtual void OnRefresh()
		{
			m_YawRadian = GetYawRadian();
			m_isRefresh = true;
		}

		/// <summary>
		/// Returns a yaw in -π..π: acos of the normalized z gives 0..π and a negative x flips the
		/// sign; (1,0) gives π/2, (0,-1) π, (-1,0) -π/2, and (0,0) gives 0.
		/// </summary>
		private float CalculateYawRadian(float fX, float fY)
		{
			if (fX == 0.0f && fY == 0.0f) 
			{
				return 0.0f;
			}

			Vector3 direction = new Vector3(fX, 0.0f, fY);
			direction.Normalize();

			float yawRadian = Mathf.Acos(direction.z);
			
			if (direction.x < 0.0f) 
			{
				yawRadian = -yawRadian;
			}

			return yawRadian;
		}

		protected float GetYawRadian()
		{
			if (m_Target != null)
			{
				Quaternion qua = m_Target.transform.localRotation;
				float yaw = qua.eulerAngles.y;

				// Maps the 0..360 euler angle into -180..180 to match CalculateYawRadian; 270
				// becomes -90.
				if (yaw > 180.0f)
				{
					yaw -= 360.0f;
				}

				return yaw * Mathf.Deg2Rad;
			}

			return 0.0f;
		}

		public void Restore(float pitch, float yaw, float distance)
		{
			// Sets the targets and runs OnCamera once; with smoothing on, later OnUpdate frames
			// finish the easing.
			m_targetPitch = pitch;
			m_targetYaw = yaw;
			m_targetDistance = distance;

			OnCamera(m_joystick);
		}

		public void Restore(float pitch, float distance)
		{
			// Keeps the camera yaw on the target's current facing.
			Restore(pitch, GetYawRadian() * Mathf.Rad2Deg, distance);
		}

		public void Restore()
		{
			Restore(restoreData.m_CameraPitchDegree
				, restoreData.m_CameraYawDegree
				, restoreData.m_Distance);
		}

		public void Synchronize()
		{
			if (m_joystick != null)
			{
				OnCamera(m_joystick);
			}
		}

		public void Serialize()
		{
			PlayerPrefs.SetFloat("Camera_m_MoveSpeed", m_MoveSpeed);
			PlayerPrefs.SetFloat("Camera_m_RotateSpeed", m_RotateSpeed);
			PlayerPrefs.SetFloat("Camera_m_CameraSpeed", m_CameraSpeed);
			PlayerPrefs.SetFloat("Camera_m_CameraYawDegree", m_CameraYawDegree);
			PlayerPrefs.SetFloat("Camera_m_CameraPitchDegree", m_CameraPitchDegree);
			PlayerPrefs.SetFloat("Camera_m_Distance", m_Distance);
			PlayerPrefs.SetFloat("Camera_m_Vertical", m_Vertical);

			PlayerPrefs.SetFloat("Camera_min_pitch", min_pitch);
			PlayerPrefs.SetFloat("Camera_max_pitch", max_pitch);
			PlayerPrefs.SetFloat("Camera_min_distance", min_distance);
			PlayerPrefs.SetFloat("Camera_max_distance", max_distance);	
        }

		public void Deserialize()
		{
			// Missing keys fall back to these literal defaults, not to restoreData.
			m_MoveSpeed = PlayerPrefs.GetFloat("Camera_m_MoveSpeed", 10.0f);
			m_RotateSpeed = PlayerPrefs.GetFloat("Camera_m_RotateSpeed", 100.0f);
			m_CameraSpeed = PlayerPrefs.GetFloat("Camera_m_CameraSpeed", 20.0f);
			m_CameraYawDegree = PlayerPrefs.GetFloat("Camera_m_CameraYawDegree", 0.0f);
			m_CameraPitchDegree = PlayerPrefs.GetFloat("Camera_m_CameraPitchDegree", 140.0f);
			m_Distance = PlayerPrefs.GetFloat("Camera_m_Distance", 9.0f);
			m_Vertical = PlayerPrefs.GetFloat("Camera_m_Vertical", 1.29f);

			min_pitch = PlayerPrefs.GetFloat("Camera_min_pitch", 120.0f);
			max_pitch = PlayerPrefs.GetFloat("Camera_max_pitch", 220.0f);
			min_distance = PlayerPrefs.GetFloat("Camera_min_distance", 1.0f);
			max_distance = PlayerPrefs.GetFloat("Camera_max_distance", 15.0f);

			// Targets equal the loaded values so no easing starts, then the camera snaps to them.
			m_targetDistance = m_Distance;
			m_targetYaw = m_CameraYawDegree;
			m_targetPitch = m_CameraPitchDegree;

			Synchronize();
		}

		protected virtual bool OnTouch(Joystick joystick, float deltaTime, float speed)
		{
			if (m_mainCamera == null || joystick.fixedCamera)
			{
				return false;
			}

			bool isTouch = false;

			// One finger off the stick rotates; with two fingers, the one the stick does not own
			// rotates while the stick is held, otherwise both pinch to zoom; three or more do
			// nothing.
			if (Input.touchCount == 1 && !joystick.Touched) // camera operating
			{
				isTouch = TouchRotate(joystick, deltaTime, speed, 0);
			}
			else if (Input.touchCount == 2)
			{
				if (joystick.Touched)
				{
					isTouch = TouchRotate(joystick, deltaTime, speed, joystick.TouchID == 0 ? 1 : 0);
				}
				else
				{
					isTouch = TouchZoom(joystick, deltaTime, speed);
				}
			}

			return isTouch;
		}

		private bool TouchRotate(Joystick joystick, float deltaTime, float speed, int index)
		{
			Touch touch = Input.GetTouch(index);

			if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
			{
				Vector2 position = touch.deltaPosition;

				// Only a moved finger on the right 60% of the screen counts.
				if (touch.position.x > Screen.width * 0.4f && touch.phase == TouchPhase.Moved)
				{
					return onRotate(joystick, deltaTime, position.x, position.y, speed);	
				}		
			}
			
			return false;
		}

		private bool TouchZoom(Joystick joystick, float deltaTime, float speed)
		{
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);

			if (m_CameraPitchDegree < 180.0f && !EventSystem.current.IsPointerOverGameObject(touch0.fingerId) && !EventSystem.current.IsPointerOverGameObject(touch1.fingerId))
			{
				// Each moved frame zooms a fixed 0.25: spreading moves the camera closer, pinching
				// moves it out.
				float deltaZoom = 0.25f;

				if (touch0.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Moved)
				{
					float distance = Vector2.Distance(touch0.position, touch1.position);
					float delta = distance > m_fingerDistance ? -deltaZoom : deltaZoom;
					m_fingerDistance = distance;
					return onZoom(joystick, delta);
				}
				else
				{
					// Clearing the stored spread means the first moving frame afterwards always
					// reads as spreading.
					m_fingerDistance = 0.0f;
				}
			}

			return false;
		}

		private float clampAngle(float value)
		{
			if (value > 180.0f)
			{
				value -= 360.0f;
			}
			else if (value < -180.0f)
			{
				value += 360.0f;
			}

			// After one full-turn wrap, the remainder by 180 is taken; 200 becomes -160, and
			// exactly 180 becomes 0.
			value %= 180.0f;

			return value;
		}

		private bool onRotate(Joystick joystick, float deltaTime, float deltaX, float deltaY, float speed)
		{
			if (deltaX == 0.0f && deltaY == 0.0f)
			{
				return false;
			}

			// cos and sin of the atan2 angle times the scaled length give back deltaX and deltaY
			// times deltaTime*speed; x drives yaw and y pitch.
			float length = Mathf.Sqrt(deltaX * deltaX + deltaY * deltaY) * deltaTime * speed;
			float radian = Mathf.Atan2(deltaY, deltaX);
			float forwardX = Mathf.Cos(radian) * length;
			float forwardY = Mathf.Sin(radian) * length;

			m_targetYaw = clampAngle(m_targetYaw + forwardX);

			if (!m_isLimit)
			{
				m_targetPitch = Mathf.Clamp(m_targetPitch + forwardY, min_pitch, max_pitch);
			}

			// Clamp makes reaching max_pitch an exact match; that swipe saves the current distance
			// and sets the target distance to the camera's real distance from the look point,
			// which a collision may have shortened.
			if (m_targetPitch == max_pitch && !m_isLimit)
			{
				Vector3 targetPosition = m_Target.transform.position + Vector3.up * m_Vertical + m_mainCamera.transform.right * m_Horizontal;
				Vector3 cameraPosition = m_mainCamera.transform.position;

				m_limitDistance = m_Distance;
				m_isLimit = true;
				m_targetDistance = Vector3.Distance(cameraPosition, targetPosition);

				return true;
			}

			if (m_isLimit)
			{
				// In limit mode, a positive vertical swipe moves the camera in and a negative one
				// out.
				onZoom(joystick, -forwardY * m_DebugSpeed * deltaTime);
			}

			return true;
		}

		private bool onZoom(Joystick joystick, float delta)
		{
			if (m_isLimit)
			{
				// Zooming out in limit mode ends it once the camera collides or reaches the saved
				// distance, restoring at least that distance and unfreezing pitch.
				bool isOut = m_isCollision || m_targetDistance >= m_limitDistance;

				if (isOut && delta > 0.0f)
				{
					delta = 0.0f;
					m_isLimit = false;
					m_targetDistance = Mathf.Max(m_limitDistance, m_targetDistance);
					return true;
				}
			}

			// Other zooms are clamped to min_distance..max_distance; always returns true.
			m_targetDistance = Mathf.Clamp(m_targetDistance + delta, min_distance, max_distance);

			return true;
		}

		/// <summary>
		/// Keys move along the view, sideways and up, turn, and change field of view, each step
		/// scaled by fK; right-mouse drag over no UI turns by fX and fY instead; fS zooms unless
		/// m_freeAdjust is set. Always returns false.
		/// </summary>
		private bool onFree(Camera mainCamera, float fX, float fY, float fK, float fS)
		{
			float inputX = 0.0f;
			float inputY = 0.0f;
			float inputZ = 0.0f;

			float inputYaw = 0.0f;
			float inputPitch = 0.0f;

			float speed = 5;

			// zoom
			if (fS != 0.0f && !m_freeAdjust)
			{
				inputX = fS * fK;
			}

			if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
			{
				inputX = speed * fK;
				m_freeAdjust = false;
			}
			else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
			{
				inputX = -speed * fK;
				m_freeAdjust = false;
			}

			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
			{
				inputY = -speed * fK;
				m_freeAdjust = false;
			}
			else if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
			{
				inputY = speed * fK;
				m_freeAdjust = false;
			}

			if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Q))
			{
				inputZ = speed * fK;
				m_freeAdjust = false;
			}
			else if (Input.GetKey(KeyCode.End) || Input.GetKey(KeyCode.E))
			{
				inputZ = -speed * fK;
				m_freeAdjust = false;
			}

			// Movement uses 5*fK; turning and field of view use 10*fK.
			speed *= 2.0f;

			if (Input.GetKey(KeyCode.Delete))
			{
				inputYaw = speed * fK;
				m_freeAdjust = false;
			}
			else if (Input.GetKey(KeyCode.PageDown))
			{
				inputYaw = -speed * fK;
				m_freeAdjust = false;
			}

			if (Input.GetKey(KeyCode.Insert))
			{
				inputPitch = speed * fK;
				m_freeAdjust = false;
			}
			else if (Input.GetKey(KeyCode.PageUp))
			{
				inputPitch = -speed * fK;
				m_freeAdjust = false;
			}

			if (Input.GetKey(KeyCode.Minus))
			{
				mainCamera.fieldOfView += speed * fK;
				m_freeAdjust = false;
			}
			else if (Input.GetKey(KeyCode.Equals))
			{
				mainCamera.fieldOfView -= speed * fK;
				m_freeAdjust = false;
			}

			if (Input.GetMouseButton(1)) // mouse
			{
				if (EventSystem.current == null || (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject()))
				{
					float length = Mathf.Sqrt(fX * fX + fY * fY);
					float radian = Mathf.Atan2(fY, fX);

					inputYaw = Mathf.Cos(radian) * length;
					inputPitch = Mathf.Sin(radian) * length;
				}				
			}

			m_fressYaw += inputYaw;
			if (m_fressYaw > 180.0f)
			{
				m_fressYaw -= 360.0f;
			}
			else if (m_fressYaw < -180.0f)
			{
				m_fressYaw += 360.0f;
			}

			m_freePitch += inputPitch;
			if (m_freePitch > 180.0f)
			{
				m_freePitch -= 360.0f;
			}
			else if (m_freePitch < -180.0f)
			{
				m_freePitch += 360.0f;
			}

			float yawRadian = m_fressYaw * Mathf.Deg2Rad;
			float pitchRadian = m_freePitch * Mathf.Deg2Rad;

			Vector3 forward = new Vector3(Mathf.Cos(pitchRadian) * Mathf.Sin(yawRadian)
				, Mathf.Sin(pitchRadian)
				, Mathf.Cos(pitchRadian) * Mathf.Cos(yawRadian));

			Vector3 left = new Vector3(Mathf.Sin(yawRadian), 0.0f, Mathf.Cos(yawRadian));
			Vector3 up = Vector3.Cross(-forward, left);

			mainCamera.transform.forward = -forward;
			// Subtracting forward moves along the view, since the camera looks along -forward; the
			// result becomes the next call's start.
			mainCamera.transform.position = m_freePosition - forward * inputX + left * inputY + up * inputZ;
			m_freePosition = mainCamera.transform.position;

			return false;
		}
	}
}
