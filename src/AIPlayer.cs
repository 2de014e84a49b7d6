/*
 * Drives one user's role as a behaviac agent: behavior trees call its public condition and action
 * methods, which query or command the shared RoleController singleton for the role found for the
 * user. Load loads the named tree and makes it current, and Update then steps it through btexec
 * while the stored status is still running. Movement actions go through CheckOrRunLocationFunc,
 * which starts navigation on one call and keeps reporting running until a later call sees that the
 * navigation has stopped. Matcher, sorter and faction-filter delegates built here decide which
 * roles or tiles those searches accept and in what order. The role is looked up lazily and cached,
 * and Destory releases it.
 */
using com.chameleon.moba.entitys;
using System;
using System.Collections.Generic;
using CyneTra;
using UT_State;
using UnityEngine;

using behaviac;
using Assets.Target.Common.Controllers;
using Assets.Target.App.Game.Modules;
using UT_Data;

public class AIPlayer : behaviac.Agent
{
    #region -------- Begin Member Variables -----------

    /// <summary>
    /// Exposed to behavior trees as a property through the loader's getter and setter delegates.
    /// </summary>
    public int AttackRange = 3;
    /// <summary>
    /// Private, so the loader reaches it only through _set_SearchEnemyRange and
    /// _get_SearchEnemyRange.
    /// </summary>
    private int SearchEnemyRange = 10;
    #endregion End Member Variables.

    protected com.chameleon.moba.entitys.MMO_User mUser = null;
    protected CyneTra.Role mRole = null;
    protected string mBehaviorTreeName = null;
    /// <summary>
    /// Last status returned by btexec; Update only ticks the tree while this is BT_RUNNING, and
    /// nothing in this class sets it back once it becomes success or failure.
    /// </summary>
    protected EBTStatus mBTStatus = EBTStatus.BT_RUNNING;
    /// <summary>
    /// Static and shared by all instances, so each new AIPlayer takes the next context id: the
    /// first one constructed gets 0, the second 1, and so on.
    /// </summary>
    protected static int ContextIDGenerator = 0;
    protected bool mEnabled = true;

    public AIPlayer(com.chameleon.moba.entitys.MMO_User user, string btname)
    {
        this.mUser = user;
        this.mBehaviorTreeName = btname;

        this.m_contextId = ContextIDGenerator++;
    }
    #region -------- Begin Member Methods -----------

    public void _set_SearchEnemyRange(int value)
    {
        SearchEnemyRange = value;
    }
    public int _get_SearchEnemyRange()
    {
        return SearchEnemyRange;
    }
    public float CheckBulletPercent()
    {
        this.Log("CheckBulletPercent");

        // Reads both values from the role's property table and divides the count by the capacity.
        return this.GetRole().property[PT.Count] / this.GetRole().property[PT.Capacity];
    }
    public void FaceTo(FaceToType faceToType, int range)
    {
        switch (faceToType)
        {
            case FaceToType.EnemyNearby:
                {
                    // Searches from distance 0 up to range for enemies with the squared-distance
                    // sorter and turns toward the first role in the returned list; with no match
                    // the facing is left unchanged.
                    List<Role> enemies = Singleton<RoleController>.singleton.FindRolesInRange(this.GetRole(), 0, range, this.GetTargetMatcher(this.GetRole(), TargetType.EnemyNearBy), this.GetTargetSorter(this.GetRole(), TargetType.EnemyNearBy));
                    if (enemies.Count > 0)
                    {
                        Vector2 forward = enemies[0].position - this.GetRole().position;
                        this.GetRole().Forward(forward.normalized);
                    }
                    break;
                }
            case FaceToType.AllyNearby:
                {
                    // Same as the enemy case, but the matcher keeps non-enemy roles other than the
                    // agent's own, as GetTargetMatcher shows.
                    List<Role> allies = Singleton<RoleController>.singleton.FindRolesInRange(this.GetRole(), 0, range, this.GetTargetMatcher(this.GetRole(), TargetType.AllyNearBy), this.GetTargetSorter(this.GetRole(), TargetType.AllyNearBy));
                    if (allies.Count > 0)
                    {
                        Vector2 forward = allies[0].position - this.GetRole().position;
                        this.GetRole().Forward(forward.normalized);
                    }
                    break;
                }
            case FaceToType.NotBlocked:
                {
                    // Leaves the choice of an unblocked direction entirely to RoleController.
                    Singleton<RoleController>.singleton.FaceRoleToNoneBlockDirection(this.GetRole());
                    break;
                }
        }
        this.Log("FaceTo = {0}", new object[]
        {
            faceToType.ToString()
        });
    }
    public bool IsCurMapTileBlocked()
    {
        bool isBlocked = Singleton<RoleController>.singleton.IsRoleMapTileBlockOnGround(this.GetRole());
        this.Log("IsCurMapTileBlocked = {0}", new object[]
        {
            isBlocked
        });
        return isBlocked;
    }
    public bool IsCurPaintTileMySide()
    {
        sbyte factionFactorOnGround = this.GetRole().GetFactionFactorOnGround();
        this.Log("IsCurPaintTileMySide = {0}", new object[]
        {
            factionFactorOnGround
        });
        // Only a positive faction factor counts as my side; zero or a negative factor gives false.
        return factionFactorOnGround > 0;
    }
    public bool IsDead()
    {
        // The born state counts as dead too, so a role that is still spawning reports true.
        bool isDead = this.GetRole().IsState<TDeathState>() || this.GetRole().IsState<TBornState>();
        this.Log("IsDead = {0}", new object[]
        {
            isDead
        });
        return isDead;
    }
    public bool IsEnemyAround(int distance)
    {
        bool result = false;
        // Uses the same enemy search as FaceTo; any match at all makes the result true.
        List<Role> list = Singleton<RoleController>.singleton.FindRolesInRange(this.GetRole(), 0, distance, this.GetTargetMatcher(this.GetRole(), TargetType.EnemyNearBy), this.GetTargetSorter(this.GetRole(), TargetType.EnemyNearBy));
        if (list.Count > 0)
        {
            result = true;
        }
        this.Log("IsEnemyAround = {0}", new object[]
        {
            result
        });
        return result;
    }
    public bool IsMoving()
    {
        bool isMoving = this.GetRole().IsState<TMoveState>();
        this.Log("IsMoving = {0}", new object[]
        {
            isMoving
        });
        return isMoving;
    }
    public bool IsStandOnMyFaction()
    {
        this.Log("IsStandOnMyFaction");
        // Same test as IsCurPaintTileMySide, without logging the factor.
        return this.GetRole().GetFactionFactorOnGround() > 0;
    }
    public bool IsStoped()
    {
        // Any state other than the move state, including death, counts as stopped.
        bool isStopped = !this.IsMoving();
        this.Log("IsStoped = {0}", new object[]
        {
            isStopped
        });
        return isStopped;
    }
    public EBTStatus LocateToFactionTileWithAction(int rangeMin, int rangeMax, PlayerAction action, TargetFaction targetfaction)
    {
        // Runs only when no navigation is active, as decided by CheckOrRunLocationFunc; returning
        // true means navigation has started.
        Func<bool> logcateFuction = delegate
        {
            // Asks for a tile between rangeMin and rangeMax whose faction passes the filter built
            // from targetfaction.
            Vector2? factionTileInRange = Singleton<RoleController>.singleton.GetFactionTileInRange(this.GetRole(), rangeMin, rangeMax, this.GetFactionFilter(this.GetRole(), targetfaction), null);
            if (factionTileInRange != null)
            {
                this.Log("[{0},{1}] actioin={2} filter={3} = [{4},{5}]", new object[]
                {
                    rangeMin,
                    rangeMax,
                    action.ToString(),
                    targetfaction.ToString(),
                    factionTileInRange.Value,
                    factionTileInRange.Value
                });
            }
            else
            {
                this.Log("[{0},{1}] actioin={2} filter={3} = null", new object[]
                {
                    rangeMin,
                    rangeMax,
                    action.ToString(),
                    targetfaction.ToString()
                });
            }
            if (factionTileInRange != null)
            {
                // Navigates to the tile and hands over the profession's skill id for the requested
                // action, 0 for actions without one.
                Singleton<RoleController>.singleton.NavigateRoleToWithAction(this.GetRole(), factionTileInRange.Value, this.GetSkillAction(action));
                return true;
            }
            return false;
        };
        return this.CheckOrRunLocationFunc("LocateToFactionTileWithAction", logcateFuction);
    }
    public EBTStatus LocateToTargetTileWithAction(int rangeMin, int rangeMax, PlayerAction action, TargetType targetType)
    {
        Func<bool> logcateFuction = delegate
        {
            // The skill fires here, before any target is searched, so it fires even when the
            // search finds nobody.
            int skillAction = this.GetSkillAction(action);
            if (skillAction != 0)
            {
                this.GetRole().FireSkill(skillAction, new object[0]);
            }
            List<Role> targets = Singleton<RoleController>.singleton.FindRolesInRange(this.GetRole(), rangeMin, rangeMax, this.GetTargetMatcher(this.GetRole(), targetType), this.GetTargetSorter(this.GetRole(), targetType));
            this.Log("[{0},{1}] action={2}, filter={3} = {4}", new object[]
            {
                rangeMin,
                rangeMax,
                action.ToString(),
                targetType.ToString(),
                targets.Count
            });
            if (targets.Count > 0)
            {
                // Heads for the position the first sorted target has now; later movement of that
                // target is not followed by this call.
                Singleton<RoleController>.singleton.NavigateRoleToWithAction(this.GetRole(), targets[0].position, this.GetSkillAction(action));
                return true;
            }
            return false;
        };
        return this.CheckOrRunLocationFunc("LocateToTargetTileWithAction", logcateFuction);
    }
    public float Random()
    {
        // Uniform float between 0 and 1 from Unity's random generator.
        return UnityEngine.Random.Range(0f, 1f);
    }
    public void Reset()
    {
        this.Log("Reset");
        // Resetting the role is left entirely to RoleController.
        Singleton<RoleController>.singleton.ResetRole(this.GetRole());
    }
    #endregion End Member Methods.

    public bool Enabled
    {
        get
        {
            return this.mEnabled;
        }
        set
        {
            this.mEnabled = value;
            // Disabling stops any navigation in progress; enabling again does not restart it.
            if (!this.mEnabled)
            {
                if (Singleton<RoleController>.singleton.IsRoleNavigating(this.GetRole()))
                {
                    Singleton<RoleController>.singleton.StopRoleNavigation(this.GetRole(), false);
                }
            }
        }
    }

    public bool Load()
    {
        // btload and btsetcurrent come from behaviac.Agent; the tree becomes current and the agent
        // is named after the user only when loading succeeds.
        bool isLoaded = this.btload(this.mBehaviorTreeName);
        if (isLoaded)
        {
            this.btsetcurrent(this.mBehaviorTreeName);

            SetName(mUser.DisplayName);
        }

        this.Log("Loaded = {0}", new object[]
        {
            isLoaded
        });
        return isLoaded;
    }

    public int GetSkillAction(PlayerAction action)
    {
        int result = 0;
        // Looks up the profession record for the role's profession in the config data.
        DProfession dProfession = UT_Config.Data.Find<DProfession>(this.GetRole().profession);
        // Only Fire maps to a value, the profession's fire entry; Sneak, Skill and any other
        // action leave 0, which LocateToTargetTileWithAction treats as no skill to fire.
        switch (action)
        {
            case PlayerAction.Fire:
                result = dProfession.fire;
                break;
            case PlayerAction.Sneak:
                break;
            case PlayerAction.Skill:
                break;
        }
        return result;
    }

    public FactionFilter GetFactionFilter(Role role, TargetFaction targetFaction)
    {
        // Tile values arrive as bytes and are reinterpreted as signed faction values before they
        // are compared.
        FactionFilter result = delegate (byte value)
        {
            Faction faction = (Faction)(sbyte)value;
            // Zero marks an unpainted tile, accepted only with the Empty flag; flags combine, so
            // MySide plus Empty accepts both empty and own tiles, an enemy tile needs OtherSide,
            // and a tile of any other faction is rejected.
            if ((sbyte)faction == 0)
            {
                if (targetFaction.HasFlag(TargetFaction.Empty))
                {
                    return true;
                }
            }
            else if (faction == role.GetFaction(false))
            {
                if (targetFaction.HasFlag(TargetFaction.MySide))
                {
                    return true;
                }
            }
            else if (faction == role.GetEnemyFaction() && targetFaction.HasFlag(TargetFaction.OtherSide))
            {
                return true;
            }
            return false;
        };
        return result;
    }

    public RoleController.RoleMatcher GetTargetMatcher(Role role, TargetType targetType)
    {
        // AllyNearBy accepts roles that are neither the agent's own role nor enemies; EnemyNearBy
        // accepts only enemies; every other target type matches nothing.
        RoleController.RoleMatcher result = delegate (Role value)
        {
            if (targetType != TargetType.AllyNearBy)
            {
                if (targetType == TargetType.EnemyNearBy)
                {
                    return role.IsEnemy(value);
                }
            }
            else
            {
                if (value.isSelf)
                {
                    return false;
                }
                return !role.IsEnemy(value);
            }
            return false;
        };
        return result;
    }

    public RoleController.RoleSorter GetTargetSorter(Role role, TargetType targetType)
    {
        // The sort key is the squared distance from the agent's role whatever the target type,
        // e.g. an offset of (3,4) gives 25; squaring skips a square root and keeps the same order.
        RoleController.RoleSorter result = delegate (Role value)
        {
            Vector2 offset = role.position - value.position;
            return offset.sqrMagnitude;
        };
        return result;
    }

    /// <summary>
    /// Shared state machine for the Locate actions: while navigating and not yet stopped it returns
    /// running, and once navigation reports stopped it ends it and returns success. With no
    /// navigation active it runs the locate function, where true (navigation started) gives running
    /// and false (nothing found) also gives success, so the tree moves on either way.
    /// </summary>
    public EBTStatus CheckOrRunLocationFunc(string name, Func<bool> logcateFuction)
    {
        if (Singleton<RoleController>.singleton.IsRoleNavigating(this.GetRole()))
        {
            if (Singleton<RoleController>.singleton.IsRoleNavigatingStoped(this.GetRole()))
            {
                this.Log("LocateToFactionTileWithAction[{0}].stop", new object[]
                {
                    name
                });
                // Passes true here, whereas the Enabled setter passes false.
                Singleton<RoleController>.singleton.StopRoleNavigation(this.GetRole(), true);
                return EBTStatus.BT_SUCCESS;
            }
            return EBTStatus.BT_RUNNING;
        }
        else
        {
            this.Log("LocateToFactionTileWithAction[{0}].begin", new object[]
            {
                name
            });
            if (logcateFuction())
            {
                return EBTStatus.BT_RUNNING;
            }
            return EBTStatus.BT_SUCCESS;
        }
    }

    public void Update(float delta)
    {
        switch (this.mBTStatus)
        {
            case EBTStatus.BT_RUNNING:
                // btexec steps the current tree once, and its result decides whether later ticks
                // run it again.
                this.mBTStatus = this.btexec();
                break;
        }
    }

    public Role GetRole()
    {
        // The first call resolves the role by the user's id and calls AIFocus on it; later calls
        // return the cached role.
        if (this.mRole == null)
        {
            this.mRole = Role.Find<Role>((uint)this.mUser.getId());
            this.mRole.AIFocus();
        }
        return this.mRole;
    }

    public void Destory()
    {
        // Unbinds this agent using the name set in Load and the context id given in the
        // constructor.
        behaviac.Agent.UnbindInstance(this.GetName(), this.GetContextId());
        // Checks the field rather than calling GetRole, so a role that was never fetched is not
        // looked up just to be freed.
        if (this.mRole != null)
        {
            this.mRole.AIFree();
        }
    }

    protected void Log(string format, params object[] para)
    {
    }
}
