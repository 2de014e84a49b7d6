/*
 * A composite that starts all of its children at once and works out its status from theirs each
 * time status is read. While playing, it is Failed if any child failed, Running if any child is
 * still running, and otherwise Succeeded. It is Failed when m_isChecked is false and Ready when
 * not playing. Child notices go no further while the group is still running.
 */
using System;

namespace UT_AI
{
	[AMenu("组合/并列")]
	[AIcon("Skin/Node/Parallel", 100, 50)]
	public class NParallel : NComposite
	{
		public override EStatus status
		{
			get
			{
				if (this.isPlay)
				{
					if (m_isChecked)
					{
						Boolean isRun = false;
						Int32 count = m_children.Count;
						for (Int32 i = 0; i < count; ++i)
						{
							Node child = m_children[i];
							if (child.status == EStatus.Failed)
								return EStatus.Failed;
							if (child.status == EStatus.Running)
								isRun = true;
						}
						return isRun ? EStatus.Running : EStatus.Succeeded;
					}
					return EStatus.Failed;
				}
				else
				{
					return EStatus.Ready;
				}
			}
		}

		protected override void OnStart()
		{
			if (m_isChecked)
			{
				Int32 count = m_children.Count;
				for (Int32 i = 0; i < count; ++i)
				{
					Node child = m_children[i];
					child.Start();
				}
			}
		}

		public override void Notify(Node child)
		{
			// While any child is running, notices stop here; they pass on only once the group has
			// finished or failed.
			if (this.status != EStatus.Running)
			{
				base.Notify(child);
			}
		}

		protected override void OnNotify(Node child)
		{
			if(child == null)
			{
				base.OnNotify(child);
				return;
			}

			if(child.status == EStatus.Succeeded)
			{
				// A child's success is passed on only when the whole group has succeeded, which is
				// when the last running child finishes.
				if (this.status == EStatus.Succeeded)
				{
					base.OnNotify(child);
				}
			}
			else if(child.status == EStatus.Failed)
			{
				base.OnNotify(child);
			}
			else if(child.status == EStatus.Running)
			{

			}
			else if(child.status == EStatus.Cancelled)
			{

			}
		}
	}
}
