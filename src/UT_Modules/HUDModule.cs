/*
 * Connects roles to the HUD window, which draws per-role overlays such as title, HP, MP, bag
 * progress and prompt. Attached roles are tracked in a set. Every setter ignores roles that were
 * never attached, and unload can detach whatever is still registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Data;
using BradeMex;
using UT_Windows;

namespace UT_Modules
{
	[CyneTra.Window(typeof(UT_Windows.HUDWindow), false)]
	public class HUDModule : CyneTra.Module
	{

		private HUDWindow m_wndHUD;

		/// <summary>
		/// Adding the same role twice is harmless for the set, but AttachHUD is still called each
		/// time.
		/// </summary>
		private HashSet<Role> m_AttachedRoles = new HashSet<Role>();

		public HUDModule() 
			: base()
		{
		}

		protected override void OnLoad()
		{
			m_wndHUD = (m_window as HUDWindow);
		}

		/// <summary>
		/// Detaches every remaining role so the window holds no overlays after unload.
		/// </summary>
		protected override void OnUnload()
		{
			foreach (Role role in m_AttachedRoles)
			{
				m_wndHUD.DetachHUD(role);
			}
			m_AttachedRoles.Clear();
		}


		public void Attach(Role role)
		{
			m_AttachedRoles.Add(role);
			m_wndHUD.AttachHUD(role);
		}

		public void Detach(Role role)
		{
			// The window is told first, then the role leaves the set. A role that was never
			// attached still reaches DetachHUD.
			m_wndHUD.DetachHUD(role);
			m_AttachedRoles.Remove(role);
		}


		public void SetTitle(Role role, string title)
		{
			if (!IsRoleAttached(role)) return;
			m_wndHUD.SetTitle(role, title);
		}


		public void Refresh()
		{
			foreach (Role role in m_AttachedRoles)
			{
				m_wndHUD.Refresh(role);
			}
		}

		protected bool IsRoleAttached(Role role)
		{
			return m_AttachedRoles.Contains(role);
		}

	

		public void SetHp(Role role, float hp)
		{
			if (!IsRoleAttached(role)) return;
			m_wndHUD.SetHp(role, hp);
		}


		/// <summary>
		/// For the local role, MP is also sent to the sync module's power display. That forwarding
		/// happens only if the role is attached.
		/// </summary>
		public void SetMp(Role role, float mp)
		{
			if (!IsRoleAttached(role)) return;
			if (role.isSelf)
			{
				var mdl = CyneTra.Module.FindModule<InGameSyncModule>();
				if (mdl != null)
				{
					mdl.UpatePower(mp);
				}
			}
			m_wndHUD.SetMp(role, mp);
		}

		public void ShowBag(Role role, bool isShow, float progress)
		{
			if (!IsRoleAttached(role))
			{
				return;
			}
			m_wndHUD.ShowBag(role, isShow, progress);
		}

		public void ShowPrompt(Role role, bool isShow)
		{
			if (!IsRoleAttached(role))
			{
				return;
			}
			m_wndHUD.ShowPrompt(role, isShow);
		}

	}

}
