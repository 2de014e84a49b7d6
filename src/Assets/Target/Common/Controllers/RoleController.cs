/*
 * Keeps per-role bookkeeping in one singleton: which roles have its tick callback registered,
 * which navigation action each role was last given, and a cache of each role's profession record.
 * The register and navigate calls fill these collections. Reset stops ticks and navigation before
 * it empties them. Alongside that it offers queries over the current map: turning a role off a
 * blocked tile, finding free nearby offsets, filtering and sorting roles by distance, and asking
 * the paint module for faction tiles. The paint module is looked up lazily and cached until Reset.
 */
using Assets.Target.App.Game.Actions;
using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using CyneTra;
using UT_Data;
using UT_State;
using UnityEngine;
namespace Assets.Target.Common.Controllers
{
    public class RoleController : Singleton<RoleController>
    {
        /// <summary>
        /// Filter that FindRolesInRange applies after the distance check; a null matcher accepts
        /// every role in range.
        /// </summary>
        public delegate bool RoleMatcher(Role role);
        /// <summary>
        /// FindRolesInRange sorts by this value in ascending order, so the role with the smallest
        /// value comes first.
        /// </summary>
        public delegate float RoleSorter(Role role);

        /// <summary>
        /// The same slot id is passed to AddTick and RemoveTick, so removal targets exactly the
        /// callback this controller added.
        /// </summary>
        public static readonly int RoleTickID = 99;

        /// <summary>
        /// Holds the action last started for each role by NavigateRoleToWithAction; an entry stays
        /// after its action ends, until StopRoleNavigation or Reset removes it.
        /// </summary>
        protected Dictionary<Role, TRoleNavigateToAction> mRoleNavigateActionMapping = new Dictionary<Role, TRoleNavigateToAction>();

        /// <summary>
        /// A null lookup result is cached too, because TryGetValue then finds the key, so a missing
        /// profession is not looked up again until Reset.
        /// </summary>
        protected Dictionary<Role, DProfession> mRoleDProfessionMapping = new Dictionary<Role, DProfession>();

        /// <summary>
        /// Guards RegisterTick and UnRegisterTick so a role's tick is added or removed at most
        /// once.
        /// </summary>
        protected HashSet<Role> mRolesRegisteredTick = new HashSet<Role>();

        protected void Log(string format, params object[] para)
        {

        }
        /// <summary>
        /// Eight neighbour offsets plus the zero offset, with diagonals normalized to length 1;
        /// GetNoneBlockForward sorts this shared list in place, so its order is whatever the last
        /// call left.
        /// </summary>
        protected static List<UnityEngine.Vector2> TileAround8;
        static RoleController()
        {
            TileAround8 = new List<UnityEngine.Vector2>();
            TileAround8.Add(new UnityEngine.Vector2(-1, -1).normalized);
            TileAround8.Add(new UnityEngine.Vector2(-1, 0));
            TileAround8.Add(new UnityEngine.Vector2(-1, 1).normalized);

            TileAround8.Add(new UnityEngine.Vector2(0, -1));
            TileAround8.Add(new UnityEngine.Vector2(0, 0));
            TileAround8.Add(new UnityEngine.Vector2(0, 1));

            TileAround8.Add(new UnityEngine.Vector2(1, -1).normalized);
            TileAround8.Add(new UnityEngine.Vector2(1, 0));
            TileAround8.Add(new UnityEngine.Vector2(1, 1).normalized);
        }

        /// <summary>
        /// A null lookup result is not cached, so the module is searched again on the next call
        /// until it is found.
        /// </summary>
        public PaintManagerModule GetPaintManagerModule()
        {
            if (mPaintMgrModuleDelayGetDoNotUserDirectly == null)
            {
                mPaintMgrModuleDelayGetDoNotUserDirectly = Module.FindModule<PaintManagerModule>();
            }
            return mPaintMgrModuleDelayGetDoNotUserDirectly;
        }

        protected PaintManagerModule mPaintMgrModuleDelayGetDoNotUserDirectly = null;

        /// <summary>
        /// Tick callback for each registered role; it passes the frame's delta time and the role's
        /// cached profession to RoleEx.Tick.
        /// </summary>
        protected void onRoleTick(Agent agent, float deltaTime)
        {
            Role role = agent as Role;
            RoleEx.Tick(role, GetRoleProfession(role), deltaTime);
        }

        /// <summary>
        /// Calling this twice for the same role adds only one tick.
        /// </summary>
        public void RegisterTick(Role role)
        {
            if (!mRolesRegisteredTick.Contains(role))
            {
                role.AddTick(RoleTickID, onRoleTick);
                mRolesRegisteredTick.Add(role);
            }
        }
        
        /// <summary>
        /// Does nothing for a role that was never registered.
        /// </summary>
        public void UnRegisterTick(Role role)
        {
            if (mRolesRegisteredTick.Contains(role))
            {
                role.RemoveTick(RoleTickID);

                mRolesRegisteredTick.Remove(role);
            }
        }

        /// <summary>
        /// The keys are copied with ToArray before looping because UnRegisterTick and
        /// StopRoleNavigation remove entries from the very collections being walked.
        /// </summary>
        public void Reset()
        {
            mPaintMgrModuleDelayGetDoNotUserDirectly = null;
            foreach(var role in mRolesRegisteredTick.ToArray())
            {
                UnRegisterTick(role);
            }
            mRolesRegisteredTick.Clear();

            foreach(var agent in mRoleNavigateActionMapping.Keys.ToArray())
            {
                StopRoleNavigation(agent);
            }
            mRoleNavigateActionMapping.Clear();

            mRoleDProfessionMapping.Clear();
        }

        /// <summary>
        /// The first call per role reads the config table and stores the result; later calls return
        /// the stored record.
        /// </summary>
        public DProfession GetRoleProfession(Role role)
        {
            DProfession result = null;
            if(!mRoleDProfessionMapping.TryGetValue(role, out result))
            {
                result = UT_Config.Data.Find<DProfession>(role.profession);
                mRoleDProfessionMapping[role] = result;
            }
            return result;
        }

        /// <summary>
        /// Tracked navigation is stopped first; a role in the skill state is moved to idle, and any
        /// other role gets Stop.
        /// </summary>
        public void ResetRole(Role role)
        {
            StopRoleNavigation(role);
            if (role.IsState<TSkillState>())
            {
                role.SwitchState<TIdleState>();
            }
            else
            {
                role.Stop();
            }
        }

        /// <summary>
        /// The offset from GetNoneBlockForward is normalized before it is applied, so a diagonal
        /// such as (1,1) becomes a unit direction.
        /// </summary>
        public void FaceRoleToNoneBlockDirection(Role role)
        {
            var direction = GetNoneBlockForward(role);
            role.Forward(direction.normalized);
        }

        /// <summary>
        /// Returns false when no map is loaded.
        /// </summary>
        public bool IsRoleMapTileBlockOnGround(Role role)
        {
            if (Map.current != null && Map.current.IsBlock(role.position.x, role.position.y))
                return true;
            else
                return false;
        }

        /// <summary>
        /// True only when PT.Count is strictly greater than PT.Capacity; equal values give false.
        /// </summary>
        public bool IsRoleAmmoFull(Role role)
        {
            return role.property[PT.Count] > role.property[PT.Capacity];
        }

        public bool FireSkillOnces(Role role, int skillID)
        {
            return role.FireSkill(skillID);
        }

        /// <summary>
        /// Gathers the offsets from TileHelper between min and max whose tile is free and sorts
        /// them by closeness to the role's forward vector. The first free one is returned as an
        /// offset from the role, not as a world position, and null means none was free. Example:
        /// when facing (0,1), a free (0,1) scores 0 and comes before (1,0), which scores 2.
        /// </summary>
        public Vector2? GetNoneBlockPosAround(Role role, int min, int max)
        {
            List<Vector2> result = new List<Vector2>();
            foreach(Vector2 delta in TileHelper.CreateTileAroundOffsetEnumrator(min, max))
            {
                if (!Map.current.IsBlock(role.position.x + delta.x, role.position.y + delta.y))
                {
                    result.Add(delta);
                }
            }

            Comparison<Vector2> comparison = (left, right) =>
            {
                return (left - role.forward).sqrMagnitude.CompareTo((right - role.forward).sqrMagnitude);
            };

            result.Sort(comparison);
            foreach(var delta in result)
            {
                var deltaWorld = delta + role.position;
                if (!Map.current.IsBlock(deltaWorld.x, deltaWorld.y))
                {
                    return delta;
                }
            }

            return null;
        }

        /// <summary>
        /// Only a role standing on a blocked tile is turned. The free neighbour offset closest to
        /// its current forward is returned. The zero offset lands on the role's own blocked tile,
        /// so it is never picked. If the role's tile is free, or every neighbour is blocked, the
        /// current forward is kept.
        /// </summary>
        public Vector2 GetNoneBlockForward(Role role)
        {
            if (IsRoleMapTileBlockOnGround(role))
            {
                Comparison<Vector2> comparison = (left, right) =>
                {
                    return (left - role.forward).sqrMagnitude.CompareTo((right - role.forward).sqrMagnitude);
                };
                 
                TileAround8.Sort(comparison);
                foreach(var offset in TileAround8)
                {
                    var tile = offset + role.position;
                    if (!Map.current.IsBlock(tile.x, tile.y))
                    {
                        return offset;
                    }
                }
            }
            return role.forward;
        }

        /// <summary>
        /// Both ends are inclusive and use straight-line distance; with min 2 and max 5, a role 5
        /// units away passes and one 1.5 away does not.
        /// </summary>
        public static bool IsPosInRange(Role role, int min, int max, Vector2 pos)
        {    
            var distance = (pos - role.position).magnitude;
            return min <= distance && distance <= max;
        }

        public List<Role> FindRolesInRange(Role role, int min, int max,
            RoleMatcher matcher, RoleSorter sorter)
        {
            // The predicate does not exclude the querying role, so with min 0 it passes the range
            // test itself.
            System.Predicate<Role> pridicate = player =>
            {
                //过滤出在范围内的角色
                if (!IsPosInRange(role, min, max, player.position))
                {
                    return false;
                }

                if (matcher != null)
                {
                    return matcher(player);
                }

                return true;
            };

            List<Role> agents = Agent.FindAgents<Role>(pridicate);

            //根据sorter进行排序。
            if ( sorter != null )
            {
                Comparison<Role> comparison = (left, right) =>
                {
                    // The sorter is called for both sides on every comparison; its values are not
                    // cached.
                    return sorter(left).CompareTo(sorter(right));
                };
                agents.Sort(comparison);
            }
            return agents;
        }

        /// <summary>
        /// The first search is biased toward the override direction or the role's forward. If it
        /// finds nothing, the search is repeated with no direction. The result is null when the
        /// module is missing or both searches fail.
        /// </summary>
        public Vector2? GetFactionTileInRange(Role role, int min, int max, FactionFilter factionFilter, Vector2? overrideForward = null)
        {
            if (GetPaintManagerModule() == null)
                return null;

            Vector2 forward = overrideForward.HasValue ? overrideForward.Value : role.forward;

            var result = GetPaintManagerModule().GetNearestFactionPosition(role, factionFilter, min, max, forward);
            if(!result.HasValue)
            {
                result = GetPaintManagerModule().GetNearestFactionPosition(role, factionFilter, min, max, null);
            }
            return result;
        }

        protected TRoleNavigateToAction getNavigationAction(Role role)
        {
            TRoleNavigateToAction findResult = null;
            mRoleNavigateActionMapping.TryGetValue(role, out findResult);
            return findResult;
        }

        /// <summary>
        /// Returns false both when no action is tracked and when the tracked one is still running;
        /// it is true only for a tracked action that has ended.
        /// </summary>
        public bool IsRoleNavigatingStoped(Role role)
        {
            TRoleNavigateToAction action = getNavigationAction(role);

            if(action != null)
            {
                return action.isEnd;
            }
            return false;
        }

        /// <summary>
        /// Returns true for any tracked action, even one that has ended, because entries are
        /// removed only by StopRoleNavigation or Reset.
        /// </summary>
        public bool IsRoleNavigating(Role role)
        {
            TRoleNavigateToAction action = getNavigationAction(role);

            if (action != null)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// With removeMapping false, the stopped action stays tracked, so IsRoleNavigating still
        /// reports true.
        /// </summary>
        public void StopRoleNavigation(Role role, bool removeMapping = true)
        {
            TRoleNavigateToAction action = getNavigationAction(role);
            if(action != null)
            {
                action.Stop();
                if (removeMapping)
                {
                    mRoleNavigateActionMapping.Remove(role);
                }
            }
        }

        /// <summary>
        /// Any earlier action is stopped and forgotten first, so each role has at most one tracked
        /// navigation; the new action is recorded after RunAction starts it.
        /// </summary>
        public void NavigateRoleToWithAction(Role role, UnityEngine.Vector2 targetPos, int skillID)
        {
            StopRoleNavigation(role);

            TRoleNavigateToAction removeAction = TRoleNavigateToAction.Create(targetPos, skillID, -1f);
            role.RunAction(removeAction);
            
            mRoleNavigateActionMapping[role] = removeAction;
        }
    }
}
