using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UT_Utility;

namespace UT_AI
{
	/// <summary>
	/// 属性类型.
	/// </summary>
	public class ATypeAttribute:Attribute
	{
		string m_type = string.Empty;

		/// <summary>
		/// 构造.
		/// </summary>
		/// <param name="name">类型名</param>
		public ATypeAttribute(string name)
		{
			m_type = name;
		}

		/// <summary>
		/// 类型名.
		/// </summary>
		public string typename
		{
			get
			{
				return m_type;
			}
		}
	}

	/// <summary>
	/// 行为树变量基类.
	/// </summary>
	public class Variable:ISerialize
	{
		static Dictionary<string, Type> m_registerTypes = null;
		static List<string> m_types = null;

		/// <summary>
		/// 名字.
		/// </summary>
		string m_name = string.Empty;
		/// <summary>
		/// 类型名.
		/// </summary>
		string m_type = string.Empty;

		/// <summary>
		/// The registry is filled once per domain, on first use of Variable.
		/// </summary>
		static Variable()
		{
			m_registerTypes = new Dictionary<string, Type>();
            m_types = new List<string>();
            Register();
        }

		/// <summary>
		/// 名字.
		/// </summary>
		public string key
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// 类型列表.
		/// </summary>
		public static List<string> types
		{
			get
			{
				return m_types;
			}
		}

		/// <summary>
		/// 类型名称.
		/// </summary>
		public string typename
		{
			get
			{
				if (string.IsNullOrEmpty(m_type))
				{
					// The type name is read from the attribute once and cached; a type without the
					// attribute keeps returning an empty string.
					ATypeAttribute attribute = Helper.GetAttribute<ATypeAttribute>(GetType(), false);
					if (attribute != null)
					{
						m_type = attribute.typename;
					}
				}
				return m_type;
			}
		}

		/// <summary>
		/// 注册.
		/// </summary>
		public static void Register()
		{
			// Only types in the Assembly-CSharp assembly are scanned for ATypeAttribute.
			Assembly assembly = Assembly.Load("Assembly-CSharp");
			Type[] types = assembly.GetTypes();

			foreach (Type type in types)
			{
				ATypeAttribute attribute = Helper.GetAttribute<ATypeAttribute>(type, false);
				if (attribute != null)
				{
                    m_types.Add(attribute.typename);
                    // Two types with the same type name make Dictionary.Add throw here, which
                    // fails the static constructor.
                    m_registerTypes.Add(attribute.typename, type);
				}
			}
		}

		/// <summary>
		/// 创建.
		/// </summary>
		/// <param name="typename">类型名字</param>
		/// <param name="varname">变量名</param>
		public static Variable Create(string typename, string varname)
		{
			Variable variable = null;
			Type type;
			// An unknown type name returns null rather than throwing.
			if (m_registerTypes.TryGetValue(typename, out type))
			{
				// Registered types need a public parameterless constructor for
				// Activator.CreateInstance.
				variable = Activator.CreateInstance(type) as Variable;
				variable.m_name = varname;
			}
			return variable;
		}

		/// <summary>
		/// 渲染.
		/// </summary>
		public void Render()
		{
			GUILayout.Label(typename, GUILayout.Width(50.0f));
			// Editing the name here skips the uniqueness check in Blackboard.Add.
			m_name = GUILayout.TextField(m_name, GUILayout.Width(64.0f));
			OnRender();
		}

		/// <summary>
		/// 重命令.
		/// </summary>
		/// <param name="name">新名字</param>
		public void Rename(string name)
		{
			m_name = name;	
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		public void Load(XmlElement current)
		{
			OnLoad(current);
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		public void Save(XmlElement current)
		{
			OnSave(current);	
		}

		/// <summary>
		/// 渲染.
		/// </summary>
		protected virtual void OnRender()
		{
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected virtual void OnLoad(XmlElement current)
		{
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected virtual void OnSave(XmlElement current)
		{
		}
	}

	/// <summary>
	/// 布尔变量.
	/// </summary>
	[ATypeAttribute("bool")]
	public class VBool:Variable,ILogic
	{
		bool m_value = false;

		/// <summary>
		/// 变量.
		/// </summary>
		public bool value
		{
			get
			{
				return m_value;
			}
		}

		/// <summary>
		/// 且.
		/// </summary>
		public virtual bool And(VBool property)
		{
			return m_value && property.m_value;
		}

		/// <summary>
		/// 或.
		/// </summary>
		public virtual bool Or(VBool property)
		{
			return m_value || property.m_value;
		}

		/// <summary>
		/// 非.
		/// </summary>
		public virtual bool Not()
		{
			return !m_value;
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnLoad(XmlElement current)
		{
			m_value = HXml.ReadBool(current, "value");	
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnSave(XmlElement current)
		{
			HXml.WriteBool(current, "value", m_value);	
		}

		/// <summary>
		/// 渲染.
		/// </summary>
		protected override void OnRender()
		{
            m_value = UT_UI.UIHelper.ToggleField(string.Empty, 0.0f, m_value);
		}
	}

	/// <summary>
	/// 浮点数变量.
	/// </summary>
	[ATypeAttribute("float")]
	public class VFloat:Variable,IArithmetic,ICompare
	{
		float m_value = 0.0f;

		/// <summary>
		/// 变量.
		/// </summary>
		public float value
		{
			get
			{
				return m_value;
			}
		}

		/// <summary>
		/// Operators build a new unnamed variable and never change either operand.
		/// </summary>
		public static VFloat operator + (VFloat left, VFloat right)
		{
			return new VFloat { m_value = left.m_value + right.m_value };
		}

		public static VFloat operator - (VFloat left, VFloat right)
		{
			return new VFloat { m_value = left.m_value - right.m_value };
		}

		public static VFloat operator / (VFloat left, VFloat right)
		{
			// Float division by zero gives infinity or NaN instead of throwing.
			return new VFloat { m_value = left.m_value / right.m_value };
		}

		public static VFloat operator * (VFloat left, VFloat right)
		{
			return new VFloat { m_value = left.m_value * right.m_value };
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnLoad(XmlElement current)
		{
			m_value = HXml.ReadFloat(current, "value");	
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnSave(XmlElement current)
		{
			HXml.WriteFloat(current, "value", m_value);	
		}

		/// <summary>
		/// 渲染.
		/// </summary>
		protected override void OnRender()
		{
            m_value = UT_UI.UIHelper.FloatField(string.Empty, 0.0f, m_value);
        }
	}

	/// <summary>
	/// 整型变量.
	/// </summary>
	[ATypeAttribute("int")]
	public class VInt:Variable,IArithmetic,ICompare
	{
		int m_value = 0;

		/// <summary>
		/// 变量.
		/// </summary>
		public int value
		{
			get
			{
				return m_value;
			}
		}

		public static VInt operator + (VInt left, VInt right)
		{
			return new VInt{ m_value = left.m_value + right.m_value };
		}

		public static VInt operator - (VInt left, VInt right)
		{
			return new VInt{ m_value = left.m_value - right.m_value };
		}

		public static VInt operator / (VInt left, VInt right)
		{
			// Integer division truncates toward zero and throws when the right value is zero.
			return new VInt{ m_value = left.m_value / right.m_value };
		}

		public static VInt operator * (VInt left, VInt right)
		{
			return new VInt{ m_value = left.m_value * right.m_value };
		}
		
		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnLoad(XmlElement current)
		{
            m_value = HXml.ReadInt(current, "value");
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnSave(XmlElement current)
		{
			HXml.WriteInt(current, "value", m_value);	
		}

		/// <summary>
		/// 渲染.
		/// </summary>
		protected override void OnRender()
		{
            m_value = UT_UI.UIHelper.IntField(string.Empty, 0.0f, m_value);
		}
	}

	/// <summary>
	/// 字符串变量.
	/// </summary>
	[ATypeAttribute("string")]
	public class VString:Variable
	{
		string m_value = string.Empty;

		/// <summary>
		/// 变量.
		/// </summary>
		public string value
		{
			get
			{
				return m_value;
			}
		}

		public static VString operator + (VString left, VString right)
		{
			return new VString { m_value = left.m_value + right.m_value	};
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnLoad(XmlElement current)
		{
			m_value = HXml.ReadString(current, "value");	
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnSave(XmlElement current)
		{
			HXml.WriteString(current, "value", m_value);
		}

		protected override void OnRender()
		{
            m_value = UT_UI.UIHelper.TextField(string.Empty, 0.0f, m_value);
		}
	}

	/// <summary>
	/// Vector2向量变量.
	/// </summary>
	[ATypeAttribute("vector2")]
	public class VVector2:Variable
	{
		Vector2 m_value = Vector2.zero;

		/// <summary>
		/// 变量.
		/// </summary>
		public Vector2 value
		{
			get
			{
				return m_value;
			}
		}

		public static VVector2 operator + (VVector2 left, VVector2 right)
		{
			return new VVector2 { m_value = left.m_value + right.m_value };
		}

		public static VVector2 operator - (VVector2 left, VVector2 right)
		{
			return new VVector2 { m_value = left.m_value - right.m_value };
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnLoad(XmlElement current)
		{
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnSave(XmlElement current)
		{
		}
	}

	/// <summary>
	/// Vector3向量变量.
	/// </summary>
	[ATypeAttribute("vector3")]
	public class VVector3:Variable
	{
		Vector3 m_value = Vector3.zero;

		/// <summary>
		/// 变量.
		/// </summary>
		public Vector3 value
		{
			get
			{
				return m_value;
			}
		}

		public static VVector3 operator + (VVector3 left, VVector3 right)
		{
			return new VVector3 { m_value = left.m_value + right.m_value };
		}

		public static VVector3 operator - (VVector3 left, VVector3 right)
		{
			return new VVector3 { m_value = left.m_value - right.m_value };
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnLoad(XmlElement current)
		{
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前节点</param>
		protected override void OnSave(XmlElement current)
		{
		}
	}
}
