/*
 * Keeps a named, ordered list of typed variables that is looked up by key, edited through Unity's
 * immediate-mode GUI and loaded from or saved to XML. Every insertion, including those made by
 * Load, goes through Add, which gives an unnamed or clashing variable a generated var_N key. Set
 * and the indexer setter only replace existing entries and never grow the list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace UT_AI
{
	/// <summary>
	/// 黑板.
	/// </summary>
	public sealed class Blackboard:ISerialize
	{
		/// <summary>
		/// 名字.
		/// </summary>
		string m_name = null;
		/// <summary>
		/// 变量名编号.
		/// </summary>
		int m_number = 0;
		/// <summary>
		/// 变量列表.
		/// </summary>
		List<Variable> m_variables = new List<Variable>();

		/// <summary>
		/// 创建.
		/// </summary>
		/// <param name="name">名字</param>
		public static Blackboard Create(string name)
		{
			return new Blackboard { m_name = name };
		}

		/// <summary>
		/// 名字.
		/// </summary>
		public string name
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// 变量数量.
		/// </summary>
		public int Count
		{
			get
			{
				return m_variables.Count;
			}
		}

		/// <summary>
		/// 按名字访问变量.
		/// </summary>
		/// <param name="key">变量名</param>
		public Variable this[string key]
		{
			get
			{
				return Get<Variable>(key);
			}
			set
			{
				Set<Variable>(key, value);
			}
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
		/// 添加变量.
		/// </summary>
		/// <param name="variable">变量</param>
		public void Add(Variable variable)
		{
			string key = variable.key;

			if (string.IsNullOrEmpty(key))
			{
				// The counter never goes backwards and starts at least at the current count, so
				// with 3 variables and a counter of 0 the first key tried is var_3.
				m_number = Math.Max(m_number, m_variables.Count);
                key = string.Format("var_{0}", m_number);
				variable.Rename(key);
			}
			// Loops until the key is unused. On any clash, including a clash with a key the caller
			// chose, the counter is bumped and the variable renamed: a counter of 3 with var_3
			// taken gives var_4.
			while (true)
			{
				Variable target = m_variables.Find(delegate(Variable _target)
				{
					return _target.key == key;
				});
				if (target == null)
				{
					m_variables.Add(variable);
					break;
				}
                ++m_number;
                key = string.Format("var_{0}", m_number);
				variable.Rename(key);
			}
		}

		/// <summary>
		/// 移除变量.
		/// </summary>
		/// <param name="variable">变量</param>
		/// <returns>是否成功</returns>
		public bool Remove(Variable variable)
		{
			return m_variables.Remove(variable);
		}

		/// <summary>
		/// 获取变量.
		/// </summary>
		/// <typeparam name="T">变量类型</typeparam>
		/// <param name="key">名字</param>
		/// <returns>变量</returns>
		public T Get<T>(string key) where T : Variable
		{
			Variable variable = m_variables.Find(delegate(Variable target)
			{
				return target.key == key;
			});
			return variable as T;
		}

		/// <summary>
		/// 获取变量表.
		/// </summary>
		public List<Variable> Get<T>() where T : Variable
		{
			List<Variable> list = m_variables.FindAll(delegate(Variable target)
			{
				return target is T;
			});
			return list;
		}

		/// <summary>
		/// 设置变量.
		/// </summary>
		/// <param name="key">变量名</param>
		/// <param name="value">变量</param>
		public void Set<T>(string key, T value) where T : Variable
		{
			T variable = Get<T>(key);
			// Replaces the entry in place, keeping its position, only when a variable with that
			// key exists and has exactly the same runtime type as the new one; otherwise nothing
			// changes.
			if (variable != null && variable.GetType() == value.GetType())
			{
				int index = m_variables.IndexOf(variable);
				m_variables[index] = value;
			}
		}

		/// <summary>
		/// 渲染.
		/// </summary>
		public void Render()
		{
			// GUILayout calls are only valid during OnGUI, so this must be called from there.
			foreach (Variable variable in m_variables)
			{
				UnityEngine.GUILayout.BeginHorizontal();
				variable.Render();
				UnityEngine.GUILayout.EndHorizontal();
			}
		}

		void OnVariable(object args)
		{
			string type = args as string;
			// Passes an empty key so that Add generates a var_N name.
			Add(Variable.Create(type, string.Empty));
		}

		/// <summary>
		/// 加载.
		/// </summary>
		/// <param name="current">当前节点.</param>
		public void Load(XmlElement current)
		{
			for (XmlNode child = current.FirstChild; child != null; child = child.NextSibling)
			{
				XmlAttributeCollection attributes = child.Attributes;
				string type = child.Name;

				// The element name picks the variable type and its key attribute gives the name.
				// Types unknown to Variable.Create are skipped, and Add makes the keys distinct.
				string key = attributes["key"].Value;
				Variable variable = Variable.Create(type, key);
				if (variable != null)
				{
					variable.Load(child as XmlElement);
					Add(variable);
				}
			}
		}

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="current">当前子节点</param>
		public void Save(XmlElement current)
		{
			XmlDocument document = current.OwnerDocument;

			foreach (Variable variable in m_variables)
			{
				// Counterpart of Load: writes one child element per variable, named by its type
				// name and carrying a key attribute, in list order.
				XmlElement node = document.CreateElement(variable.typename);
				node.SetAttribute("key", variable.key);

				variable.Save(node);
				current.AppendChild(node);
			}
		}
	}
}
