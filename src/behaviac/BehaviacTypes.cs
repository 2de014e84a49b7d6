/*
 * Declares the vocabulary for a behavior tree. This includes policies for child completion, exit,
 * failure and success, plus action and task status results, operator kinds, log modes and trigger
 * modes. It also declares interfaces for comparing values, instantiating properties and logging,
 * and a callback delegate that takes a task, an agent and user data.
 */
using System.Collections;
using System.Reflection;

namespace behaviac
{
    public enum CHILDFINISH_POLICY
    {
        CHILDFINISH_ONCE,
        CHILDFINISH_LOOP
    }

    /// <summary>
    /// This is a flags enum: EAR_all (3) equals EAR_success (1) | EAR_failure (2), so a HasFlag
    /// test against EAR_all matches either result.
    /// </summary>
    [System.Flags]
    public enum EActionResult
    {
        EAR_none = 0,
        EAR_success = 1,
        EAR_failure = 2,
        EAR_all = 3
    }

    [TypeMetaInfo]
    public enum EBTStatus
    {
        /// <summary>
        /// BT_INVALID is 0, the value of an unset EBTStatus.
        /// </summary>
        BT_INVALID,
        BT_SUCCESS,
        BT_FAILURE,
        BT_RUNNING
    }

    public enum EOperatorType
    {
        E_INVALID,
        E_ASSIGN,
        E_ADD,
        E_SUB,
        E_MUL,
        E_DIV,
        E_EQUAL,
        E_NOTEQUAL,
        E_GREATER,
        E_GREATEREQUAL,
        E_LESS,
        E_LESSEQUAL
    }

    public enum ERefType
    {
        ERT_Undefined,
        ERT_ValueType
    }

    public enum EXIT_POLICY
    {
        EXIT_NONE,
        EXIT_ABORT_RUNNINGSIBLINGS
    }

    public enum FAILURE_POLICY
    {
        FAIL_ON_ONE,
        FAIL_ON_ALL
    }

    public interface ICompareValue
    {
        bool ItemEqual(IList ll, IList rl, int index);
        /// <summary>
        /// MemberEqual compares one field of two objects of the same type U, while ItemEqual
        /// compares two lists at a single index.
        /// </summary>
        bool MemberEqual<U>(U lo, U ro, FieldInfo field);
    }

    public interface ICustomizedProperty : IProperty
    {
        IInstantiatedVariable Instantiate();
    }

    public interface IValue
    {
        void Log(Agent agent, string name, bool bForce);
    }

    public enum LogMode
    {
        ELM_tick,
        ELM_breaked,
        ELM_continue,
        ELM_jump,
        ELM_return,
        ELM_log
    }

    public delegate bool NodeHandler_t(BehaviorTask task, Agent agent, object user_data);

    public enum SUCCESS_POLICY
    {
        SUCCEED_ON_ONE,
        SUCCEED_ON_ALL
    }

    public enum TriggerMode
    {
        TM_Transfer,
        TM_Return
    }
}
