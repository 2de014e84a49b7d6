/*
 * Registers AIPlayer's fields and methods, plus behaviac.Agent's log and list helpers, with
 * behaviac's AgentMeta so that behavior trees can reach them by numeric id. Static delegates adapt
 * each AIPlayer member to the generic property and method wrappers by casting the agent argument.
 * Nested method classes parse their string parameters in Load and evaluate them against an agent
 * in Run. Load fills two metas, one for behaviac.Agent and one for AIPlayer, then registers the
 * types, the enums with their comparers and the AIPlayer instance name, and UnLoad removes the
 * type and instance-name registrations.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace behaviac
{
	/// <summary>
	/// BehaviorLoader subclass whose Load and UnLoad overrides hold all registration for this agent
	/// type.
	/// </summary>
	public class BehaviorLoaderImplement : BehaviorLoader
	{
		#region -------- Begin registration data -----------

		/// <summary>
		/// A static wrapper receives no agent; this one only forwards the message to
		/// behaviac.Agent.LogMessage.
		/// </summary>
		static CAgentStaticMethodVoid<string>.FunctionPointer AgentLogMessage = delegate (string param0)
		{
			behaviac.Agent.LogMessage(param0);
		};

		/// <summary>
		/// Every member delegate casts the agent to AIPlayer with as, so an agent of any other type
		/// yields null and the access throws a NullReferenceException.
		/// </summary>
		static CMemberProperty<int>.SetFunctionPointer AttackRangeSetter = delegate (Agent self, int value)
		{
			(self as AIPlayer).AttackRange = value;
		};

		/// <summary>
		/// Each getter and setter pair is bundled into one CMemberProperty in Load.
		/// </summary>
		static CMemberProperty<int>.GetFunctionPointer AttackRangeGetter = delegate (Agent self)
		{
			return (self as AIPlayer).AttackRange;
		};

		/// <summary>
		/// SearchEnemyRange is private, so this pair goes through the public _set_ and _get_
		/// accessors.
		/// </summary>
		static CMemberProperty<int>.SetFunctionPointer SearchEnemyRangeSetter = delegate (Agent self, int value)
		{
			(self as AIPlayer)._set_SearchEnemyRange(value);
		};

		static CMemberProperty<int>.GetFunctionPointer SearchEnemyRangeGetter = delegate (Agent self)
		{
			return (self as AIPlayer)._get_SearchEnemyRange();
		};

		/// <summary>
		/// Method wrappers take the agent first, then the arguments in the order the AIPlayer
		/// method declares them.
		/// </summary>
		static CAgentMethod<float>.FunctionPointer CheckBulletPercentFunc = delegate (Agent self)
		{
			return (self as AIPlayer).CheckBulletPercent();
		};

		static CAgentMethodVoid<FaceToType, int>.FunctionPointer FaceToFunc = delegate (Agent self, FaceToType faceToType, int range)
		{
			(self as AIPlayer).FaceTo(faceToType, range);
		};

		static CAgentMethod<bool>.FunctionPointer IsCurMapTileBlockedFunc = delegate (Agent self)
		{
			return (self as AIPlayer).IsCurMapTileBlocked();
		};

		static CAgentMethod<bool>.FunctionPointer IsCurPaintTileMySideFunc = delegate (Agent self)
		{
			return (self as AIPlayer).IsCurPaintTileMySide();
		};

		static CAgentMethod<bool>.FunctionPointer IsDeadFunc = delegate (Agent self)
		{
			return (self as AIPlayer).IsDead();
		};

		static CAgentMethod<bool, int>.FunctionPointer IsEnemyAroundFunc = delegate (Agent self, int distance)
		{
			return (self as AIPlayer).IsEnemyAround(distance);
		};

		static CAgentMethod<bool>.FunctionPointer IsMovingFunc = delegate (Agent self)
		{
			return (self as AIPlayer).IsMoving();
		};

		static CAgentMethod<bool>.FunctionPointer IsStandOnMyFactionFunc = delegate (Agent self)
		{
			return (self as AIPlayer).IsStandOnMyFaction();
		};

		static CAgentMethod<bool>.FunctionPointer IsStopedFunc = delegate (Agent self)
		{
			return (self as AIPlayer).IsStoped();
		};

		/// <summary>
		/// The type arguments list the return type first, then the four parameter types.
		/// </summary>
		static CAgentMethod<EBTStatus, int, int, PlayerAction, TargetFaction>.FunctionPointer LocateToFactionTileWithActionFunc = delegate (Agent self, int rangeMin, int rangeMax, PlayerAction action, TargetFaction targetfaction)
		{
			return (self as AIPlayer).LocateToFactionTileWithAction(rangeMin, rangeMax, action, targetfaction);
		};

		static CAgentMethod<EBTStatus, int, int, PlayerAction, TargetType>.FunctionPointer LocateToTargetTileWithActionFunc = delegate (Agent self, int rangeMin, int rangeMax, PlayerAction action, TargetType targetType)
		{
			return (self as AIPlayer).LocateToTargetTileWithAction(rangeMin, rangeMax, action, targetType);
		};

		/// <summary>
		/// Same body as AgentLogMessage; this separate delegate is the one registered in the
		/// AIPlayer meta.
		/// </summary>
		static CAgentStaticMethodVoid<string>.FunctionPointer AIPlayerLogMessage = delegate (string param0)
		{
			behaviac.Agent.LogMessage(param0);
		};

		static CAgentMethod<float>.FunctionPointer RandomFunc = delegate (Agent self)
		{
			return (self as AIPlayer).Random();
		};

		/// <summary>
		/// The non-generic void wrapper fits a method with no parameters and no result.
		/// </summary>
		static CAgentMethodVoid.FunctionPointer ResetFunc = delegate (Agent self)
		{
			(self as AIPlayer).Reset();
		};

		/// <summary>
		/// Wrapper for behaviac.Agent.VectorAdd built from string parameters rather than a plain
		/// delegate; its arguments are tree-defined values resolved per agent when it runs.
		/// </summary>
		private class CMethod_behaviac_Agent_VectorAdd : CAgentMethodVoidBase
		{
			/// <summary>
			/// Parsed parameter accessors, set only by Load.
			/// </summary>
			IInstanceMember _param0 = null;
			IInstanceMember _param1 = null;

			public CMethod_behaviac_Agent_VectorAdd()
			{
			}

			/// <summary>
			/// Copy constructor used by Clone; it passes rhs to the base constructor only.
			/// </summary>
			public CMethod_behaviac_Agent_VectorAdd(CMethod_behaviac_Agent_VectorAdd rhs)
				: base(rhs)
			{
			}

			/// <summary>
			/// Returns a fresh object so each use gets its own instance.
			/// </summary>
			public override IMethod Clone()
			{
				return new CMethod_behaviac_Agent_VectorAdd(this);
			}

			public override void Load(string instance, string[] paramStrs)
			{
				_instance = instance;
				// The first string is parsed as a list property and the second as a value of any
				// type; the as cast leaves null when the parsed result is not an IInstanceMember.
				_param0 = AgentMeta.ParseProperty<IList>(paramStrs[0]) as IInstanceMember;
				_param1 = AgentMeta.ParseProperty<object>(paramStrs[1]) as IInstanceMember;
			}

			public override void Run(Agent self)
			{
				// Both values are read from the agent passed in on each run, so the same node can
				// act on different agents.
				behaviac.Agent.VectorAdd((IList)(_param0.GetValueObject(self)), (object)(_param1.GetValueObject(self)));
			}
		}

		/// <summary>
		/// Wrapper for VectorClear that takes only the list parameter.
		/// </summary>
		private class CMethod_behaviac_Agent_VectorClear : CAgentMethodVoidBase
		{
			IInstanceMember _param0 = null;

			public CMethod_behaviac_Agent_VectorClear()
			{
			}

			public CMethod_behaviac_Agent_VectorClear(CMethod_behaviac_Agent_VectorClear rhs)
				: base(rhs)
			{
			}

			public override IMethod Clone()
			{
				return new CMethod_behaviac_Agent_VectorClear(this);
			}

			public override void Load(string instance, string[] paramStrs)
			{
				_instance = instance;
				_param0 = AgentMeta.ParseProperty<IList>(paramStrs[0]) as IInstanceMember;
			}

			public override void Run(Agent self)
			{
				behaviac.Agent.VectorClear((IList)(_param0.GetValueObject(self)));
			}
		}

		/// <summary>
		/// Wrapper for VectorContains; it reports its bool through the base class's stored return
		/// value instead of a return statement.
		/// </summary>
		private class CMethod_behaviac_Agent_VectorContains : CAgentMethodBase<bool>
		{
			IInstanceMember _param0 = null;
			IInstanceMember _param1 = null;

			public CMethod_behaviac_Agent_VectorContains()
			{
			}

			public CMethod_behaviac_Agent_VectorContains(CMethod_behaviac_Agent_VectorContains rhs)
				: base(rhs)
			{
			}

			public override IMethod Clone()
			{
				return new CMethod_behaviac_Agent_VectorContains(this);
			}

			public override void Load(string instance, string[] paramStrs)
			{
				_instance = instance;
				_param0 = AgentMeta.ParseProperty<IList>(paramStrs[0]) as IInstanceMember;
				_param1 = AgentMeta.ParseProperty<object>(paramStrs[1]) as IInstanceMember;
			}

			public override void Run(Agent self)
			{
				// Stores the result in _returnValue.value, where the base class keeps the method's
				// output.
				this._returnValue.value = (bool)(behaviac.Agent.VectorContains((IList)(_param0.GetValueObject(self)), (object)(_param1.GetValueObject(self))));
			}
		}

		/// <summary>
		/// Same pattern as VectorContains, with the list's length as an int result.
		/// </summary>
		private class CMethod_behaviac_Agent_VectorLength : CAgentMethodBase<int>
		{
			IInstanceMember _param0 = null;

			public CMethod_behaviac_Agent_VectorLength()
			{
			}

			public CMethod_behaviac_Agent_VectorLength(CMethod_behaviac_Agent_VectorLength rhs)
				: base(rhs)
			{
			}

			public override IMethod Clone()
			{
				return new CMethod_behaviac_Agent_VectorLength(this);
			}

			public override void Load(string instance, string[] paramStrs)
			{
				_instance = instance;
				_param0 = AgentMeta.ParseProperty<IList>(paramStrs[0]) as IInstanceMember;
			}

			public override void Run(Agent self)
			{
				this._returnValue.value = behaviac.Agent.VectorLength((IList)(_param0.GetValueObject(self)));
			}
		}

		/// <summary>
		/// Same parameter handling as VectorAdd, calling VectorRemove instead.
		/// </summary>
		private class CMethod_behaviac_Agent_VectorRemove : CAgentMethodVoidBase
		{
			IInstanceMember _param0 = null;
			IInstanceMember _param1 = null;

			public CMethod_behaviac_Agent_VectorRemove()
			{
			}

			public CMethod_behaviac_Agent_VectorRemove(CMethod_behaviac_Agent_VectorRemove rhs)
				: base(rhs)
			{
			}

			public override IMethod Clone()
			{
				return new CMethod_behaviac_Agent_VectorRemove(this);
			}

			public override void Load(string instance, string[] paramStrs)
			{
				_instance = instance;
				_param0 = AgentMeta.ParseProperty<IList>(paramStrs[0]) as IInstanceMember;
				_param1 = AgentMeta.ParseProperty<object>(paramStrs[1]) as IInstanceMember;
			}

			public override void Run(Agent self)
			{
				behaviac.Agent.VectorRemove((IList)(_param0.GetValueObject(self)), (object)(_param1.GetValueObject(self)));
			}
		}

		#endregion End registration data.

		/// <summary>
		/// Order of registration: the total signature, the behaviac.Agent meta, the AIPlayer meta,
		/// types and enums, then the instance name; it always returns true.
		/// </summary>
		public override bool Load()
		{
			#region -------- Begin registration code -----------

			// The signature is set as a fixed value and is not derived here.
			AgentMeta.TotalSignature = (uint)4048334213U;

			{
				// Meta for behaviac.Agent, stored in the shared _AgentMetas_ table; the
				// constructor argument and the table key are two separate numbers.
				AgentMeta meta = new AgentMeta((uint)24743406U);
				AgentMeta._AgentMetas_[(uint)2436498804U] = meta;

				// behaviac.Agent.LogMessage(string)
				meta.RegisterMethod((uint)1045109914U, new CAgentStaticMethodVoid<string>(AgentLogMessage));

				// behaviac.Agent.VectorAdd(System.Collections.IList, object)
				meta.RegisterMethod((uint)2521019022U, new CMethod_behaviac_Agent_VectorAdd());

				// behaviac.Agent.VectorClear(System.Collections.IList)
				meta.RegisterMethod((uint)2306090221U, new CMethod_behaviac_Agent_VectorClear());

				// behaviac.Agent.VectorContains(System.Collections.IList, object)
				meta.RegisterMethod((uint)3483755530U, new CMethod_behaviac_Agent_VectorContains());

				// behaviac.Agent.VectorLength(System.Collections.IList)
				meta.RegisterMethod((uint)505785840U, new CMethod_behaviac_Agent_VectorLength());

				// behaviac.Agent.VectorRemove(System.Collections.IList, object)
				meta.RegisterMethod((uint)502968959U, new CMethod_behaviac_Agent_VectorRemove());
			}

			// behaviac.Agent
			// AIPlayer
			{
				// Meta for AIPlayer holding its properties and methods, with behaviac.Agent's
				// LogMessage and vector helpers registered again under the same ids so they are
				// present in this meta as well.
				AgentMeta meta = new AgentMeta((uint)1258223877U);
				AgentMeta._AgentMetas_[(uint)1434789923U] = meta;

				// int AIPlayer::AttackRange
				meta.RegisterMemberProperty((uint)4266983618U, new CMemberProperty<int>("AttackRange", AttackRangeSetter, AttackRangeGetter));

				// int AIPlayer::SearchEnemyRange
				meta.RegisterMemberProperty((uint)1001782366U, new CMemberProperty<int>("SearchEnemyRange", SearchEnemyRangeSetter, SearchEnemyRangeGetter));

				// float AIPlayer::CheckBulletPercent()
				meta.RegisterMethod((uint)950780549U, new CAgentMethod<float>(CheckBulletPercentFunc));

				// void AIPlayer::FaceTo(FaceToType, int)
				meta.RegisterMethod((uint)876208800U, new CAgentMethodVoid<FaceToType, int>(FaceToFunc));

				// bool AIPlayer::IsCurMapTileBlocked()
				meta.RegisterMethod((uint)229843038U, new CAgentMethod<bool>(IsCurMapTileBlockedFunc));

				// bool AIPlayer::IsCurPaintTileMySide()
				meta.RegisterMethod((uint)2608353364U, new CAgentMethod<bool>(IsCurPaintTileMySideFunc));

				// bool AIPlayer::IsDead()
				meta.RegisterMethod((uint)1054489725U, new CAgentMethod<bool>(IsDeadFunc));

				// bool AIPlayer::IsEnemyAround(int)
				meta.RegisterMethod((uint)2608240224U, new CAgentMethod<bool, int>(IsEnemyAroundFunc));

				// bool AIPlayer::IsMoving()
				meta.RegisterMethod((uint)3287572438U, new CAgentMethod<bool>(IsMovingFunc));

				// bool AIPlayer::IsStandOnMyFaction()
				meta.RegisterMethod((uint)3476257442U, new CAgentMethod<bool>(IsStandOnMyFactionFunc));

				// bool AIPlayer::IsStoped()
				meta.RegisterMethod((uint)4204600281U, new CAgentMethod<bool>(IsStopedFunc));

				// EBTStatus AIPlayer::LocateToFactionTileWithAction(int, int, PlayerAction, TargetFaction)
				meta.RegisterMethod((uint)4022787631U, new CAgentMethod<EBTStatus, int, int, PlayerAction, TargetFaction>(LocateToFactionTileWithActionFunc));

				// EBTStatus AIPlayer::LocateToTargetTileWithAction(int, int, PlayerAction, TargetType)
				meta.RegisterMethod((uint)289779818U, new CAgentMethod<EBTStatus, int, int, PlayerAction, TargetType>(LocateToTargetTileWithActionFunc));

				// behaviac.Agent.LogMessage(string)
				meta.RegisterMethod((uint)1045109914U, new CAgentStaticMethodVoid<string>(AIPlayerLogMessage));

				// float AIPlayer::Random()
				meta.RegisterMethod((uint)4253847898U, new CAgentMethod<float>(RandomFunc));

				// void AIPlayer::Reset()
				meta.RegisterMethod((uint)1376141657U, new CAgentMethodVoid(ResetFunc));

				// behaviac.Agent.VectorAdd(System.Collections.IList, object)
				meta.RegisterMethod((uint)2521019022U, new CMethod_behaviac_Agent_VectorAdd());

				// behaviac.Agent.VectorClear(System.Collections.IList)
				meta.RegisterMethod((uint)2306090221U, new CMethod_behaviac_Agent_VectorClear());

				// behaviac.Agent.VectorContains(System.Collections.IList, object)
				meta.RegisterMethod((uint)3483755530U, new CMethod_behaviac_Agent_VectorContains());

				// behaviac.Agent.VectorLength(System.Collections.IList)
				meta.RegisterMethod((uint)505785840U, new CMethod_behaviac_Agent_VectorLength());

				// behaviac.Agent.VectorRemove(System.Collections.IList, object)
				meta.RegisterMethod((uint)502968959U, new CMethod_behaviac_Agent_VectorRemove());
			}

			// enums
			{
				// Registers both agent types by name, then pairs each enum with its comparer type
				// through ComparerRegister.
				AgentMeta.Register<behaviac.Agent>("behaviac.Agent");
				AgentMeta.Register<AIPlayer>("AIPlayer");

				AgentMeta.Register<PlayerAction>("PlayerAction");
				ComparerRegister.RegisterType<PlayerAction, CompareValue_PlayerAction>();

				AgentMeta.Register<TargetFaction>("TargetFaction");
				ComparerRegister.RegisterType<TargetFaction, CompareValue_TargetFaction>();

				AgentMeta.Register<TargetType>("TargetType");
				ComparerRegister.RegisterType<TargetType, CompareValue_TargetType>();

				AgentMeta.Register<FaceToType>("FaceToType");
				ComparerRegister.RegisterType<FaceToType, CompareValue_FaceToType>();
			}

			// instacedNames
			{
				// Registers AIPlayer as a named instance under the name AIPlayer.
				Agent.RegisterInstanceName<AIPlayer>("AIPlayer");
			}
			#endregion End registration code.
			return true;
		}

		/// <summary>
		/// Reverses the type, enum and instance-name registrations made in Load, in the same order,
		/// and always returns true.
		/// </summary>
		public override bool UnLoad()
		{
			#region -------- Begin unregistration code -----------

			AgentMeta.UnRegister<behaviac.Agent>("behaviac.Agent");
			AgentMeta.UnRegister<AIPlayer>("AIPlayer");
			AgentMeta.UnRegister<PlayerAction>("PlayerAction");
			AgentMeta.UnRegister<TargetFaction>("TargetFaction");
			AgentMeta.UnRegister<TargetType>("TargetType");
			AgentMeta.UnRegister<FaceToType>("FaceToType");
			Agent.UnRegisterInstanceName<AIPlayer>("AIPlayer");
			#endregion End unregistration code.
			return true;
		}
	}
}
