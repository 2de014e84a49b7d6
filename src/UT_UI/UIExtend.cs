/*
 * Provides immediate-mode IMGUI building blocks. UIHelper draws collapsible headers, radio groups,
 * labeled fields and a sampled Bezier curve. UIWindow keeps a static registry of windows keyed by
 * arbitrary objects. Callers register windows, then call RenderWindow during a GUI pass; it draws
 * the shown windows through GUI.Window into OnWindow, which calls the OnBeginRender, OnRender and
 * OnEndRender hooks that subclasses override. A window keyed by the int 0 acts as a menu: while it
 * is shown, windows visited after it are disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace UT_UI
{
	public class UIHelper
	{
		/// <summary>
		/// Fold state per header key; GetState stores a key seen for the first time as open (true).
		/// </summary>
		static Dictionary<string, bool> StatePrefs = new Dictionary<string, bool>();
		/// <summary>
		/// Last text typed into each FloatField, keyed by the IMGUI control ID, so the same field
		/// finds its text on the next pass as long as controls are created in the same order.
		/// </summary>
		static Dictionary<int, string> FloatTexts = new Dictionary<int, string>();

		static bool GetState( string key )
		{
			bool state;
			if (!StatePrefs.TryGetValue( key, out state ))
			{
				state = true;
				StatePrefs.Add( key, state );
			}
			return state;
		}

		static void SetState( string key, bool state )
		{
			StatePrefs[key] = state;
		}

		/// <summary>
		/// The stored key is key plus text, so two headers with the same key but different captions
		/// fold independently. GUI.changed is cleared before the button so that only this button's
		/// click writes the toggled state back. Returns true when the header is open.
		/// </summary>
		public static bool DrawHeader( string text, string key, bool forceOn = false )
		{
			key += text;
			var state = GetState( key );

			GUILayout.Space( 3f );

			GUILayout.BeginHorizontal();
			GUILayout.Space( 3f );
			GUI.changed = false;

			text = string.Format( "<color=#{0}>{1}<b><size=12>{2}</size></b></color>", state ? "22ff22" : "ff2222", state ? "▲ " : "▼ ", text );
			if (GUILayout.Button( text ))
					state = !state;

			if (GUI.changed)
				SetState( key, state );

			GUILayout.Space( 2f );
			GUILayout.EndHorizontal();
			// A collapsed header gets 3 extra pixels of space below it unless forceOn is set.
			if (!forceOn && !state) GUILayout.Space( 3f );
			return state;
		}

		/// <summary>
		/// Opens a horizontal group, then a vertical group, with a 4-pixel left indent; EndContents
		/// must follow to close both in reverse order.
		/// </summary>
		public static void BeginContents()
		{
			GUILayout.BeginHorizontal();
			GUILayout.Space( 4f );
			GUILayout.BeginVertical();
			GUILayout.Space( 2f );
		}

		public static void EndContents()
		{
			GUILayout.Space( 3f );
			GUILayout.EndVertical();
			GUILayout.Space( 3f );
			GUILayout.EndHorizontal();
			GUILayout.Space( 3f );
		}

		/// <summary>
		/// Lays out radios in rows of column items and returns the selected index: unchanged if no
		/// toggle was clicked, or -1 when radios is null. column must be positive because it is the
		/// modulus for row breaks. Example with 5 items and column 3: rows open at i=0 and i=3; the
		/// first closes at i=2, and the second, ending at i=4, is closed after the loop.
		/// </summary>
		public static int Radio( int index, string[] radios, int column, float width, Action<string> respond = null )
		{
			if (radios == null) return -1;

			int count = radios.Length;
			bool state;
			bool line = false;  // gui begin endl
			for(int i = 0; i < count; ++i)
			{
				if ((i % column) == 0)
				{
					GUILayout.BeginHorizontal();
					line = true;
				}

				state = (i == index);

				// draw gui
				var caption = string.Format( "<color=#{0}>{1}</color>", (state) ? "77ff22" : "ff5577", radios[i] );
				// GUILayout.Toggle returns the flipped state on a click, so any click, even on the
				// already selected item, calls respond with that caption and makes i the index.
				if (state != GUILayout.Toggle( state, caption, GUILayout.Width( width ) ))
				{
					if (null != respond) respond( radios[i] );
					index = i;
				}
				// gui end begin code
				if (line && ((i % column) == (column - 1)))
				{
					line = false;
					GUILayout.EndHorizontal();
				}
			}

			if (line) GUILayout.EndHorizontal();
			return index;
		}

		public static void DrawBezier( Vector3 startPosition, Vector3 endPosition, Vector3 startTangent, Vector3 endTangent, Color color, Texture2D texture, float width )
		{
			// sampled cubic in GL lines (one pixel wide: texture and width are not drawn)
			GL.Begin( GL.LINES );
			GL.Color( color );
			Vector3 last = startPosition;
			for (int i = 1; i <= 20; ++i)
			{
				// Twenty steps of the cubic Bernstein form; each segment joins the previous sample
				// to the new one, ending exactly at endPosition when t reaches 1.
				float t = i / 20f, u = 1f - t;
				Vector3 pt = u * u * u * startPosition + 3f * u * u * t * startTangent + 3f * u * t * t * endTangent + t * t * t * endPosition;
				GL.Vertex3( last.x, last.y, last.z );
				GL.Vertex3( pt.x, pt.y, pt.z );
				last = pt;
			}
			GL.End();
		}

		public static float FloatField( string label, float width, float value )
		{
			GUILayout.BeginHorizontal();
			if (!string.IsNullOrEmpty( label ))
				GUILayout.Label( label, GUILayout.Width( width ) );

			// The text is rebuilt from value every frame unless the last typed text still parses
			// to value, so input that does not parse becomes 0 at once; typing "-" into the field
			// yields 0.
			int id = GUIUtility.GetControlID( FocusType.Passive );
			string str = value.ToString();
			string kept;
			float keptValue;
			// Example: after the user types 1.50 the value is 1.5 and the kept text also parses to
			// 1.5, so the field keeps showing 1.50 instead of being rewritten as 1.5.
			if (FloatTexts.TryGetValue( id, out kept ) && float.TryParse( kept, out keptValue ) && keptValue == value)
				str = kept;
			str = GUILayout.TextField( str );
			FloatTexts[id] = str;
			try
			{
				value = float.Parse( str );
			}
			catch (Exception e)
			{
				value = 0;
			}
			GUILayout.EndHorizontal();
			return value;
		}

		public static float HorizontalSlider( string label, float width, float value, float min, float max )
		{
			GUILayout.BeginHorizontal();
			if (!string.IsNullOrEmpty( label ))
				GUILayout.Label( label, GUILayout.Width( width ) );

			value = GUILayout.HorizontalSlider( value, min, max );
			GUILayout.EndHorizontal();
			return value;
		}

		public static int IntField( string label, float width, int value )
		{
			GUILayout.BeginHorizontal();
			if (!string.IsNullOrEmpty( label ))
				GUILayout.Label( label, GUILayout.Width( width ) );

			// No typed text is kept here, so the field always shows the int's own formatting. Text
			// that fails to parse, including an empty field, yields 0.
			string str = value.ToString();
			str = GUILayout.TextField( str );
			try
			{
				value = int.Parse( str );
			}
			catch (Exception e)
			{
				value = 0;
			}
			GUILayout.EndHorizontal();
			return value;
		}

		public static string TextField( string label, float width, string text )
		{
			GUILayout.BeginHorizontal();
			if (!string.IsNullOrEmpty( label ))
				GUILayout.Label( label, GUILayout.Width( width ) );

			text = GUILayout.TextField( text );
			GUILayout.EndHorizontal();

			return text;
		}

		public static void LabelField( string label, float width, string text )
		{
			GUILayout.BeginHorizontal();
			if (!string.IsNullOrEmpty( label ))
				GUILayout.Label( label, GUILayout.Width( width ) );

			GUILayout.Label( text );
			GUILayout.EndHorizontal();
		}

		public static bool ToggleField( string label, float width, bool state )
		{
			GUILayout.BeginHorizontal();
			if (!string.IsNullOrEmpty( label ))
				GUILayout.Label( label, GUILayout.Width( width ) );

			state = GUILayout.Toggle( state, string.Empty );
			GUILayout.EndHorizontal();
			return state;
		}
	}

	/// <summary>
	/// Base class for windows drawn through GUI.Window; subclasses override the On* hooks, and
	/// every registered instance lives in the static map under the ID object given at registration.
	/// </summary>
	public class UIWindow
	{
		// winow list
		protected static Dictionary<object, UIWindow> m_WindowMap = new Dictionary<object, UIWindow>();

		// window attribute members
		protected Rect m_rcWindow;                                   // window position
		/// <summary>
		/// Drag area in window-local coordinates; Create sizes it to the whole window, so the
		/// window can be dragged from any spot not taken by a control.
		/// </summary>
		protected Rect m_ptWindow;                              // drag rect
		protected int m_ID;                                     // window ID
		protected string m_Name;                                    // window title
		protected bool m_isShow;                                    // show state

		protected Vector2 m_v2Scroll = Vector2.zero;            // scroll view pos
		protected bool m_isEnable = true;                           // window enable
		/// <summary>
		/// Set by each Render from the mouse position, so HitTest reflects the last drawn frame.
		/// </summary>
		protected bool m_isHit = false;                         // mouse point in the area

		// register window
		public static T RegisterWindow<T>( object nID, string name, int width, int height, params object[] args ) where T : UIWindow, new()
		{
			// 是否已经被构造
			UIWindow window;
			// An existing entry is returned without re-creating it, and name, size and args are
			// ignored; the as cast yields null if the stored window is of another type.
			if (m_WindowMap.TryGetValue( nID, out window ))
				return window as T;

			// 构建并且创建
			T newWindow = new T();
			newWindow.Create( nID, name, width, height, args );
			m_WindowMap.Add( nID, newWindow );

			return newWindow;
		}

		// unregister window
		public static void UnregisterWindow( object ID )
		{
			UIWindow window;
			if (m_WindowMap.TryGetValue( ID, out window ))
			{
				m_WindowMap.Remove( ID );
			}
		}

		// window render
		public static void RenderWindow()
		{
			bool menuOpened = false;
			// Iterates over a copy so that rendering code may register or unregister windows
			// without breaking the enumeration.
			foreach (var pair in new List<KeyValuePair<object, UIWindow>>(m_WindowMap))
			{
				// 已打开
				if (pair.Value.m_isShow)
				{
					// 菜单栏永远可见
					if (pair.Key.Equals( (int)0 ))
					{
						pair.Value.Render();
						// The menu's visibility after it renders sets menuOpened. Windows visited
						// later are disabled while the menu is shown, and windows visited before
						// it were enabled while menuOpened was still false. Only a boxed int 0 key
						// matches, not the string "0".
						menuOpened = pair.Value.isShow;
					}
					else
					{
						// 不可用
						pair.Value.Enable( !menuOpened );
						// Checked again because Enable runs the virtual OnEnable, which a subclass
						// may override.
						if (pair.Value.m_isShow)
							pair.Value.Render();
					}
				}
			}
		}

		protected virtual void Render()
		{
			// GUI.Window returns the rectangle after any drag, and storing it keeps the new
			// position.
			m_rcWindow = GUI.Window( m_ID, m_rcWindow, OnWindow, m_Name );
			var pt = Input.mousePosition;
			// Input.mousePosition counts y from the bottom, while GUI counts from the top; with
			// Screen.height 1080, a mouse y of 1000 becomes 80.
			pt.y = Screen.height - pt.y;
			m_isHit = m_rcWindow.Contains( pt );
		}

		// window proc
		private void OnWindow( int nID )
		{
			int hotControl = GUIUtility.hotControl;
			int keyControl = GUIUtility.keyboardControl;

			// A disabled window clears the hot and keyboard control so that its controls cannot be
			// clicked or take keys; the saved values are restored at the end, so focus elsewhere
			// is kept.
			if (!m_isEnable)
			{
				GUIUtility.hotControl = 0;
				GUIUtility.keyboardControl = 0;
			}

			// begin draw
			OnBeginRender( nID );

			m_v2Scroll = GUILayout.BeginScrollView( m_v2Scroll );
			OnRender( nID );
			GUILayout.EndScrollView();

			// end draw
			OnEndRender( nID );
			// support window drag
			GUI.DragWindow( m_ptWindow );

			if (!m_isEnable)
			{
				GUIUtility.hotControl = hotControl;
				GUIUtility.keyboardControl = keyControl;
			}
		}

		// window center
		public void Center()
		{
			m_rcWindow.x = (Screen.width - m_rcWindow.width) * 0.5f;
			m_rcWindow.y = (Screen.height - m_rcWindow.height) * 0.5f;
		}

		private void Create( object ID, string name, int width, int height, params object[] args )
		{
			// convert
			try
			{
				// A key whose text parses as an int becomes the GUI window ID; any other key gets
				// a random ID from 50000 to 59999.
				m_ID = int.Parse( ID.ToString() );
			}
			catch
			{
				m_ID = UnityEngine.Random.Range( 50000, 60000 );
			}
			m_Name = name;

			// Windows start centered; with a 1920-wide screen and width 400, x is 760.
			float x = (Screen.width - width) * 0.5f;
			float y = (Screen.height - height) * 0.5f;
			m_rcWindow = new Rect( x, y, width, height );
			m_ptWindow = new Rect( 0, 0, width, height );

			OnCreate( args );
		}

		// respond the window show hide
		public static void Responed<T>( object id, string title, int width, int height, params object[] args ) where T : UIWindow, new()
		{
			// Registering first makes wnd non-null. A fresh window starts hidden, so the first
			// call shows it. A call while it is shown hides and unregisters it, so the next call
			// builds a new instance through OnCreate.
			RegisterWindow<T>( id, title, width, height, args );
			var wnd = FindWindow( id );
			if (wnd.isShow)
			{
				Hide( id );
				UnregisterWindow( id );
			}
			else
				Show( id );
		}

		#region inherit
		protected virtual void OnCreate( params object[] args )
		{
		}


		protected virtual void OnBeginRender( int nID )
		{
		}

		protected virtual void OnRender( int nID )
		{
		}

		protected virtual void OnEndRender( int nID )
		{
		}
		#endregion

		#region attribute
		public static UIWindow FindWindow( object ID )
		{
			UIWindow window;
			if (m_WindowMap.TryGetValue( ID, out window ))
				return window;

			return null;
		}

		public static void Enable( object ID, bool enable )
		{
			UIWindow window = FindWindow( ID );
			if (null != window)
				window.Enable( enable );
		}

		/// <summary>
		/// Public Enable, Show and Hide route through the virtual OnEnable, OnShow and OnHide,
		/// which subclasses may override; the base versions only set the flag.
		/// </summary>
		public void Enable( bool enable )
		{
			OnEnable( enable );
		}


		protected virtual void OnEnable( bool enable )
		{
			m_isEnable = enable;
		}

		public bool isEnable
		{ get { return m_isEnable; } }

		public static void Show( object ID )
		{
			UIWindow window = FindWindow( ID );
			if (null != window)
				window.Show();
		}

		public void Show()
		{
			OnShow();
		}


		protected virtual void OnShow()
		{
			m_isShow = true;
		}


		public static void Hide( object ID )
		{
			UIWindow window = FindWindow( ID );
			if (null != window)
				window.Hide();
		}

		public void Hide()
		{
			OnHide();
		}


		protected virtual void OnHide()
		{
			m_isShow = false;
		}

		public bool isShow { get { return m_isShow; } }

		// the pointer may in the window area ?
		private bool OnHitTest()
		{
			return m_isShow && m_isHit;
		}

		// in one of window area ?
		public static object HitTest()
		{
			// Returns the key of the first shown window, in dictionary order, whose last Render
			// found the mouse inside, or null when none did.
			foreach (var pair in m_WindowMap)
			{
				if (pair.Value.OnHitTest()) return pair.Key;
			}
			return null;
		}
		#endregion
	}
}
