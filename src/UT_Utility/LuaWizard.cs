/*
 * Generates and edits Lua class scripts by treating each file as a list of text lines and finding
 * insertion points from marker comments such as END_CLASS_FIELD and END_MESSAGE_DEFINE.
 * LuaScript.Parse reads the file, fills LineList and the field, method and message lists, and
 * records the 0-based line of each end marker. Every Add method parses, inserts text before a
 * recorded marker with InsertLine, writes the file with Flush and parses again, so the lists and
 * marker positions match the disk. The static members keep one LuaScript per name-plus-type key
 * and create, load, delete or save scripts through that map.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System;

namespace UT_Utility
{
    public static class LuaWizard
    {
        /// <summary>
        /// Base of every parsed item. Line holds the 1-based file line that Parse passes (i + 1),
        /// and Column holds a character offset; Locat uses both to position the editor.
        /// </summary>
        public class LuaElement
        {
            public string Name;
            public int Line;
            public int Column;

            public LuaElement(string name, int line, int column)
            {
                this.Name = name;
                this.Line = line;
                this.Column = column;
            }
        }

        /// <summary>
        /// One LMessage.Extend declaration read by Parse. Type is its integer id, Auto its boolean
        /// argument, and Metadata the table entries found between its BEGIN_MESSAGE_FIELD and
        /// END_MESSAGE_FIELD markers.
        /// </summary>
        public class Message : LuaElement
        {
            public static string[] AutoList = new string[] { "全自动化", "手动编码", "手动解码" };
            public static string[] FieldTypes = new string[] { "bool", "byte", "sbyte", "short", "ushort", "int", "uint", "long", "ulong", "float", "double", "string", "bytes" };

            /// <summary>
            /// Entry of a message's field table. Unlike the outer Field, it carries a Type string
            /// taken from the second quoted value of the entry.
            /// </summary>
            public class Field : LuaElement
            {
                public int Index;
                public string Type = string.Empty;
                public string Note = string.Empty;

                public Field(string name, int line, int column) : base(name, line, column) { }
                public Field() : base(string.Empty, 0, 0) { }
            }

            public int Type;
            public bool Auto;
            /// <summary>
            /// Starts at 0 in PushMessage and becomes 1 or 2 when Parse finds an OnEncode or
            /// OnDecode function for a message whose Auto is false; BeginMessage and EndMessage use
            /// the same three values to choose the generated layout.
            /// </summary>
            public int AutoState;
            public bool Respond;
            public string Note = string.Empty;
            public List<Field> Metadata = new List<Field>();
            public Field NewField = new Field();

            public Message(string name, int line, int column) : base(name, line, column) { }
            public Message() : base(string.Empty, 0, 0) { }
        }

        /// <summary>
        /// Class field listed between BEGIN_CLASS_FIELD and END_CLASS_FIELD. Inside LuaScript the
        /// unqualified name Field refers to this type, not to Message.Field.
        /// </summary>
        public class Field : LuaElement
        {
            public string Note = string.Empty;

            public Field(string name, int line, int column) : base(name, line, column) { }
            public Field() : base(string.Empty, 0, 0) { }
        }

        public class Method : LuaElement
        {
            public string Args = string.Empty;
            public string Note = string.Empty;

            public Method(string name, int line, int column) : base(name, line, column) { }
            public Method() : base(string.Empty, 0, 0) { }
        }

        /// <summary>
        /// Chooses which list Locat reads: Field uses FieldIndex, Method uses MethodIndex, Message
        /// uses MessageIndex, and Metadata uses both MessageIndex and MetadataIndex.
        /// </summary>
        public enum LuaElementType
        {
            Field = 0,
            Method,
            Message,
            Metadata
        }

        public class LuaScript
        {
            public string FilePath;
            public string Name;
            public string Type;
            /// <summary>
            /// Selection indices read by Locat. They must be valid for the lists as Parse rebuilds
            /// them, because List indexing out of range throws.
            /// </summary>
            public int MethodIndex = 0;
            public int FieldIndex = 0;
            public int MessageIndex = 0;
            public int MetadataIndex = 0;

            private const string begin_class_method = "BEGIN_CLASS_METHOD";
            private const string end_class_method = "END_CLASS_METHOD";
            private const string begin_message_define = "BEGIN_MESSAGE_DEFINE";
            private const string end_message_define = "END_MESSAGE_DEFINE";
            private const string begin_class_field = "BEGIN_CLASS_FIELD";
            private const string end_class_field = "END_CLASS_FIELD";
            private const string begin_message_field = "BEGIN_MESSAGE_FIELD";
            private const string end_message_field = "END_MESSAGE_FIELD";

            /// <summary>
            /// Record whether Parse is between a begin and an end field marker; the values carry
            /// from one loop iteration to the next.
            /// </summary>
            private bool is_in_class_field = false;
            private bool is_in_message_field = false;

            public List<string> LineList = new List<string>();
            public List<Field> FieldList = new List<Field>();
            public List<Method> MethodList = new List<Method>();
            public List<Message> MessageList = new List<Message>();

            /// <summary>
            /// 0-based LineList indexes of END_CLASS_METHOD, END_MESSAGE_DEFINE and
            /// END_CLASS_FIELD. A value of -1 makes InsertLine append.
            /// </summary>
            public int MethodLine = -1;
            public int MessageLine = -1;
            public int ClassFieldLine = -1;

            /// <summary>
            /// Maps a message name to the 0-based line of that message's END_MESSAGE_FIELD marker,
            /// so the message overload of AddField can insert just above it.
            /// </summary>
            public Dictionary<string, int> MessageFieldLine = new Dictionary<string, int>();

            /// <summary>
            /// InsertLine never changes a negative index, so LastLine stays -1 and every generation
            /// step that uses it appends to the end of LineList.
            /// </summary>
            int LastLine = -1;
            string last_class_name = string.Empty;
            string last_message_name = string.Empty;

            public LuaScript(string filePath, string type)
            {
                FilePath = filePath;
                Type = type;
                Name = Helper.GetFileName(filePath, type);
            }

            /// <summary>
            /// Parses first so the chosen index refers to the current file contents. cmdLine is a
            /// format string: {0} receives the 1-based line, {1} the column and {2} the file path.
            /// </summary>
            public void Locat(LuaElementType type, string editorPath, string cmdLine)
            {
                Parse();
                LuaElement element = null;

                switch (type)
                {
                    case LuaElementType.Method: element = MethodList[MethodIndex]; break;
                    case LuaElementType.Field: element = FieldList[FieldIndex]; break;
                    case LuaElementType.Message: element = MessageList[MessageIndex]; break;
                    case LuaElementType.Metadata: element = MessageList[MessageIndex].Metadata[MetadataIndex]; break;
                }

                if (element != null)
                {
                    Process.Start(editorPath, string.Format(cmdLine, element.Line, element.Column, FilePath));
                }
            }

            /// <summary>
            /// Scans the file once, line by line. Marker lines are tested first and skipped with
            /// continue, so they never count as content. Any other line is tried in priority order
            /// as a class field, a message field, a class method, a message declaration, or an
            /// OnEncode, OnDecode or OnRespond function. A missing file leaves every list and
            /// position untouched.
            /// </summary>
            public void Parse()
            {
                if (!File.Exists(FilePath)) return;

                var lines = File.ReadAllLines(FilePath);
                // Methods are recognised by the prefix "function <Name><Type>". For example, Name
                // "Bag" and Type "Window" match "function BagWindow:OnOpen()".
                last_class_name = Name + Type;

                string class_prefix = string.Format("function {0}", last_class_name);
                string message_prefix = "LMessage.Extend(\"";

                int prefix_index;
                int comment_index;
                int start_index;
                int end_index;

                int prefix_count = class_prefix.Length;
                int message_count = message_prefix.Length;

                LineList.Clear();
                FieldList.Clear();
                MethodList.Clear();
                MessageList.Clear();
                // Reset so that a file without END_MESSAGE_DEFINE, such as one CreateWindow
                // produces, leaves MessageLine at -1, and message inserts then append.
                MessageLine = -1;

                for (int i = 0; i < lines.Length; ++i)
                {
                    string line = lines[i];
                    LineList.Add(line);

                    if ((prefix_index = line.IndexOf(begin_class_field)) != -1)
                    {
                        is_in_class_field = true;
                        continue;
                    }

                    if ((prefix_index = line.IndexOf(end_class_field)) != -1)
                    {
                        is_in_class_field = false;
                        // Stored 0-based, so inserting at this index puts new text directly above
                        // the end marker.
                        ClassFieldLine = i;
                        continue;
                    }

                    if ((prefix_index = line.IndexOf(begin_message_field)) != -1)
                    {
                        is_in_message_field = true;
                        continue;
                    }

                    if ((prefix_index = line.IndexOf(end_message_field)) != -1)
                    {
                        is_in_message_field = false;
                        // Attributed to the most recent LMessage.Extend seen, because a message's
                        // field block follows its declaration.
                        MessageFieldLine[last_message_name] = i;
                        continue;
                    }


                    if ((prefix_index = line.IndexOf(end_message_define)) != -1)
                    {
                        MessageLine = i;
                        continue;
                    }

                    if ((prefix_index = line.IndexOf(end_class_method)) != -1)
                    {
                        MethodLine = i;
                        continue;
                    }

                    // A field line needs a comma with a "--" after it. The name runs from index 1,
                    // past the leading tab, up to the '=' if there is one and otherwise up to the
                    // comma. For example, "\thp,\t--life" gives name "hp" and note "life", and
                    // "\thp=0,\t--life" also gives "hp".
                    if (is_in_class_field)
                    {
                        comment_index = line.IndexOf("--");
                        int equal_index = line.IndexOf('=');
                        int comment_end_index = line.IndexOf(',');

                        if (comment_index != -1 && comment_end_index != -1 && comment_index > comment_end_index)
                        {
                            string name;
                            if(equal_index != -1)
                            {
                                name = line.Substring(1, equal_index - 1);
                            }
                            else
                            {
                                name = line.Substring(1, comment_end_index - 1);
                            }
                            string note = line.Substring(comment_index + 2);
                            PushField(name, i + 1, 0, note);
                        }
                    }
                    else if(is_in_message_field)
                    {
                        // Metadata lines attach to the message named by last_message_name; if no
                        // such message is listed, the lines are ignored.
                        var message = MessageList.Find((item) => { return item.Name == last_message_name; });
                        if (message != null)
                        {
                            comment_index = line.IndexOf("--");
                            int equal_index = line.IndexOf('=');
                            // LastIndexOf is used because the entry itself contains commas inside
                            // its braces.
                            int comment_end_index = line.LastIndexOf(',');

                            if (comment_index != -1 
                                && equal_index != -1 
                                && comment_end_index != -1 
                                && comment_index > comment_end_index)
                            {
                                // Worked example: in "\t[1]={"id","int"},\t--key", '=' is at 4 and
                                // the last comma is at 17. The substring from 6 with length 10 is
                                // "id","int" with its quotes. Splitting it on the comma and
                                // dropping the first and last character of each part gives name id
                                // and type int.
                                string metadata = line.Substring(equal_index + 2, comment_end_index - equal_index - 3);
                                var fields = metadata.Split(',');
                                var name = fields[0].Substring(1, fields[0].Length - 2);
                                var type = fields[1].Substring(1, fields[1].Length - 2);
                                var note = line.Substring(comment_index + 2);
                                PushField(message, name, i + 1, 0, type, note);
                            }
                        }
                    }
                    else if ((prefix_index = line.IndexOf(class_prefix)) != -1)
                    {
                        // For "function BagWindow:OnOpen(dt)", end_index skips the prefix and the
                        // ':' after it, so the name is "OnOpen". args is the text between the
                        // first '(' and the first ')', here "dt", and an empty list is replaced by
                        // a fixed placeholder. Column is end_index, the 0-based start of the
                        // method name.
                        start_index = line.IndexOf('(');
                        end_index = prefix_index + prefix_count + 1;
                        string name = line.Substring(end_index, start_index - end_index);

                        prefix_index = start_index;
                        start_index = line.IndexOf(')');
                        string args = line.Substring(prefix_index + 1, start_index - prefix_index - 1);
                        if(args.Length == 0)
                        {
                            args = "无";
                        }
                        PushMethod(name, i + 1, end_index, args);
                    }
                    else if ((prefix_index = line.IndexOf(message_prefix)) != -1)
                    {
                        // For "local Foo=LMessage.Extend("Foo",1001,true,{", the name is the text
                        // between the prefix and the last double quote, "Foo". The first and
                        // second commas bound the id "1001". The third argument ends at the next
                        // comma or, when none follows, at ')', as in "...,1001,false)". int.Parse
                        // and bool.Parse throw on text they cannot read.
                        start_index = line.LastIndexOf('"');
                        end_index = prefix_index + message_count;
                        string name = line.Substring(end_index, start_index - end_index);

                        prefix_index = line.IndexOf(',');
                        start_index = line.IndexOf(',', prefix_index + 1);
                        string s_type = line.Substring(prefix_index + 1, start_index - prefix_index - 1);
                        int type = int.Parse(s_type);

                        prefix_index = start_index;
                        start_index = line.IndexOf(',', prefix_index + 1);
                        if(start_index == -1)
                        {
                            start_index = line.IndexOf(')', prefix_index + 1);
                        }
                        string s_auto = line.Substring(prefix_index + 1, start_index - prefix_index - 1);
                        bool auto = bool.Parse(s_auto);

                        PushMessage(name, i + 1, end_index, type, auto, false);
                        // Field markers and metadata lines that follow are attached to this
                        // message.
                        last_message_name = name;
                    }
                    else if ((prefix_index = line.IndexOf("OnEncode")) != -1)
                    {
                        // Expects "function <msg>:OnEncode". "function " is 9 characters long, and
                        // the length stops before the ':' in front of the match, so "function
                        // Foo:OnEncode()", with the match at 13, yields "Foo".
                        var msgName = line.Substring(9, prefix_index - 10);
                        msgName.TrimStart(' ', ':');
                        var message = MessageList.Find((item) => { return item.Name == msgName; });
                        if(message != null)
                        {
                            // A message declared with Auto true keeps AutoState 0. If both
                            // OnEncode and OnDecode appear, whichever comes later in the file sets
                            // the final value.
                            message.AutoState = message.Auto ? 0 : 1;
                        }
                    }
                    else if ((prefix_index = line.IndexOf("OnDecode")) != -1)
                    {
                        var msgName = line.Substring(9, prefix_index - 10);
                        msgName.TrimStart(' ', ':');
                        var message = MessageList.Find((item) => { return item.Name == msgName; });
                        if (message != null)
                        {
                            message.AutoState = message.Auto ? 0 : 2;
                        }
                    }
                    else if ((prefix_index = line.IndexOf("OnRespond")) != -1)
                    {
                        var msgName = line.Substring(9, prefix_index - 10);
                        msgName.TrimStart(' ', ':');
                        var message = MessageList.Find((item) => { return item.Name == msgName; });
                        if (message != null)
                        {
                            // Find only searches messages already read, so a respond function
                            // counts only when it appears after its message's declaration; the
                            // same holds for OnEncode and OnDecode.
                            message.Respond = true;
                        }
                    }
                }

                // Cleared so that an unmatched begin marker does not carry into the next Parse.
                is_in_class_field = false;
                is_in_message_field = false;
            }

            /// <summary>
            /// Inserts the text before index and advances index, so consecutive calls keep their
            /// order. For example, with ClassFieldLine at 7 the text goes to 7, the marker moves to
            /// 8 and index becomes 8. A negative index, or one at or past Count, appends and leaves
            /// index unchanged. format goes through string.Format, so literal braces must be
            /// doubled, as in "}})".
            /// </summary>
            public void InsertLine(ref int index, string format, params object[] args)
            {
                string text = string.Format(format, args);

                if (index < 0 || index >= LineList.Count)
                {
                    LineList.Add(text);
                }
                else
                {
                    LineList.Insert(index, text);
                    ++index;
                }
            }

            void PushField(string name, int line, int column, string note)
            {
                var field = new Field(name, line, column);
                field.Note = note;
                FieldList.Add(field);
            }

            void PushField(Message message, string name, int line, int column, string type, string note)
            {
                var field = new Message.Field(name, line, column);
                field.Type = type;
                field.Note = note;
                message.Metadata.Add(field);
            }

            void PushMethod(string name, int line, int column, string args)
            {
                var method = new Method(name, line, column);
                method.Args = args;
                MethodList.Add(method);
            }

            /// <summary>
            /// New messages start with AutoState 0; Parse raises the value later if it finds
            /// OnEncode or OnDecode.
            /// </summary>
            void PushMessage(string name, int line, int column, int type, bool auto, bool respond)
            {
                var message = new Message(name, line, column);
                message.Type = type;
                message.Auto = auto;
                message.AutoState = 0;
                message.Respond = respond;
                MessageList.Add(message);
            }

            /// <summary>
            /// Appends a block comment header holding the name, summary, author and the current
            /// local time with milliseconds.
            /// </summary>
            void Declare(string scriptName, string summary, string author)
            {
                DateTime now = DateTime.Now;
                InsertLine(ref LastLine, "--[[");
                InsertLine(ref LastLine, "名称:{0}", scriptName);
                InsertLine(ref LastLine, "功能:{0}", summary);
                InsertLine(ref LastLine, "作者:{0}", author);
                InsertLine(ref LastLine, "时间:{0}", now.ToString("yyyy-MM-dd HH:mm:ss:fff"));
                InsertLine(ref LastLine, "--]]");
            }

            void AddMethod(string className, string methodName, string args, string note, string todo, ref int index)
            {
                InsertLine(ref index, "--功能:{0}", note);
                InsertLine(ref index, "function {0}:{1}({2})", className, methodName, args);
                InsertLine(ref index, "\t--TODO:{0}", todo);
                InsertLine(ref index, "\t");
                InsertLine(ref index, "end");
                InsertLine(ref index, string.Empty);
            }

            void BeginClass()
            {
                // The doubled brace yields a single '{' that opens the class table with base
                // L<Type>. The field markers go inside this table so that Parse finds fields
                // there.
                InsertLine(ref LastLine, "local {0}{1}=wj.class(\"{0}{1}\",L{1},{{", Name, Type);
                InsertLine(ref LastLine, "\t--{0}:请在此开始添加类[{1}{2}]字段", begin_class_field, Name, Type);
            }

            void EndClass()
            {
                InsertLine(ref LastLine, "\t--{0}:请在此结束添加类[{1}{2}]字段", end_class_field, Name, Type);
                // "}}" formats to a single '}', which closes the table opened by BeginClass.
                InsertLine(ref LastLine, "}})");
                InsertLine(ref LastLine, string.Empty);
            }

            void ReturnClass()
            {
                InsertLine(ref LastLine, "return {0}{1};", Name, Type);
            }

            /// <summary>
            /// autoState 0 produces a declaration with true and an open field table that starts
            /// with its BEGIN marker. Any other value produces a closed declaration with false and
            /// no field block, so AddField later finds no marker for that message.
            /// </summary>
            void BeginMessage(string name, int type, int autoState)
            {
                if (autoState == 0)
                {
                    InsertLine(ref MessageLine, "local {0}=LMessage.Extend(\"{0}\",{1},true,{{", name, type);
                    InsertLine(ref MessageLine, "\t--{0}:请在此开始添加协议[{1}]字段", begin_message_field, name);
                }
                else
                {
                    InsertLine(ref MessageLine, "local {0}=LMessage.Extend(\"{0}\",{1},false)", name, type);
                }
            }

            /// <summary>
            /// These lines land after the ones from BeginMessage because InsertLine advanced
            /// MessageLine. Only autoState 0 closes a field table; 1 adds an OnEncode stub, 2 adds
            /// an OnDecode stub, and respond adds OnRespond(isRecv) whatever the state.
            /// </summary>
            void EndMessage(string name, int autoState, bool respond)
            {
                if (autoState == 0)
                {
                    InsertLine(ref MessageLine, "\t--{0}:请在此结束添加协议[{1}]字段", end_message_field, name);
                    InsertLine(ref MessageLine, "}})");
                    InsertLine(ref MessageLine, string.Empty);
                }

                if (autoState == 1)
                {
                    AddMethod(name, "OnEncode", string.Empty, string.Format("报文[{0}]编码", name), string.Format("请在此添加协议[{0}]编码方法", name), ref MessageLine);
                }

                if (autoState == 2)
                {
                    AddMethod(name, "OnDecode", string.Empty, string.Format("报文[{0}]解码", name), string.Format("请在此添加协议[{0}]解码方法", name), ref MessageLine);
                }

                if (respond)
                {
                    AddMethod(name, "OnRespond", "isRecv", string.Format("报文[{0}]响应", name), string.Format("请在此添加协议[{0}]响应代码", name), ref MessageLine);
                }
            }

            /// <summary>
            /// Checks for an empty name and for a duplicate in FieldList as of the previous Parse.
            /// It then reparses to refresh LineList and ClassFieldLine from disk, inserts
            /// "\t&lt;name&gt;,\t--&lt;note&gt;" above END_CLASS_FIELD, writes the file and
            /// reparses. The inserted format matches the field rule in Parse, so the new field
            /// appears in FieldList.
            /// </summary>
            public void AddField(string name, string note)
            {
                if (name.Length == 0)
                {
                    Debugger.LogError("添加类[{0}{1}]字段失败:请输入类字段名称", Name, Type);
                    return;
                }

                var field = FieldList.Find((item) => { return item.Name == name; });
                if(field != null)
                {
                    Debugger.LogError("添加类[{0}{1}]字段失败:当前字段已存在,请重新输入类字段名!", Name, Type);
                    return;
                }

                Parse();
                InsertLine(ref ClassFieldLine, "\t{0},\t--{1}", name, note);
                Flush();
                Parse();
            }

            /// <summary>
            /// Parses first so MessageFieldLine holds current positions. Only messages that have a
            /// field block (autoState 0) have an entry; for the others this logs an error.
            /// </summary>
            public void AddField(string message, string name, string type, string note)
            {
                Parse();
                int line;
                if (MessageFieldLine.TryGetValue(message, out line))
                {
                    if (name.Length == 0)
                    {
                        Debugger.LogError("添加协议[{0}]字段失败:请输入协议字段名称", message);
                        return;
                    }
                    var m = MessageList.Find((item) => { return item.Name == message; });
                    if (m == null)
                    {
                        Debugger.LogError("协议[{0}]字段添加失败:当前类[{1}{2}]不存在此协议", message, Name, Type);
                        return;
                    }
                    var field = m.Metadata.Find((item) => { return item.Name == name; });
                    if (field != null)
                    {
                        Debugger.LogError("添加协议[{0}]字段失败:当前字段已存在,请重新输入协议字段名!", message);
                        return;
                    }
                    // Entries are numbered by count: with two existing fields, the new line starts
                    // "\t[3]={".
                    var order = m.Metadata.Count + 1;
                    InsertLine(ref line, "\t[{0}]={{\"{1}\",\"{2}\"}},\t--{3}", order, name, type, note);
                    Flush();
                    Parse();
                }
                else
                {
                    Debugger.LogError("协议[{0}]字段添加失败:当前类[{1}{2}]不存在此协议", message, Name, Type);
                }
            }

            /// <summary>
            /// Rejects an empty or already listed name, reparses, inserts the stub above
            /// END_CLASS_METHOD and writes the file. If the file does not exist yet, Parse returns
            /// early, MethodLine is -1, the stub is appended, and Flush writes the lines already
            /// generated. The reparse reads the stub back because "function
            /// &lt;Name&gt;&lt;Type&gt;:" matches the method prefix.
            /// </summary>
            public void AddMethod(string methodName, string args, string note)
            {
                string className = Name + Type;

                if (methodName.Length == 0)
                {
                    Debugger.LogError("添加类[{0}]函数失败:函数名不能为空,请输入函数名!", className);
                    return;
                }

                var method = MethodList.Find((item) => { return item.Name == methodName; });
                if (method != null)
                {
                    Debugger.LogError("添加类[{0}]函数失败:当前函数已存在,请重新输入函数名!", className);
                    return;
                }

                Parse();
                string todo = string.Format("请在此添加类[{0}]代码", className);
                AddMethod(className, methodName, args, note, todo, ref MethodLine);
                Flush();
                Parse();
            }

            public void AddMessage(string name, int type, int autoState, bool respond, string note)
            {
                if (name.Length == 0)
                {
                    Debugger.LogError("添加报文[{0}]失败:报文名不能为空,请输入报文名!", name);
                    return;
                }

                // The first message matching either the name or the id decides the error: if its
                // id equals type, the id error is logged, otherwise the name error. The note line,
                // the declaration and the stubs are then inserted above END_MESSAGE_DEFINE.
                var message = MessageList.Find((item) => { return item.Name == name || item.Type == type; });
                if (message != null)
                {
                    if (message.Type == type)
                    {
                        Debugger.LogError("添加报文[{0}]失败:当前报文标识已存在,请重新输入报文标识!", name);
                        return;
                    }

                    Debugger.LogError("添加报文[{0}]失败:当前报文名称已存在,请重新输入报文名称!", name);
                    return;
                }

                Parse();
                InsertLine(ref MessageLine, "--功能:{0}", note);
                BeginMessage(name, type, autoState);
                EndMessage(name, autoState, respond);
                Flush();
                Parse();
            }

            /// <summary>
            /// Builds a Window script: a require line, a class with an empty field block, a method
            /// block holding six stubs, and a return line. The stubs go through the public
            /// AddMethod, so the file is written and reparsed after each one, and LineList is
            /// reloaded from disk between steps. Lines added through LastLine still append because
            /// that index stays -1.
            /// </summary>
            void CreateWindow()
            {
                InsertLine(ref LastLine, "require \"core.LWindow\"");
                InsertLine(ref LastLine, string.Empty);
                BeginClass();
                EndClass();
                InsertLine(ref LastLine, "--{0}:请在此处开始添加您的方法", begin_class_method);
                AddMethod("OnOpen", string.Empty, "继承Lua层LWindow的Open函数");
                AddMethod("OnClose", string.Empty, "继承Lua层LWindow的Close函数");
                AddMethod("OnShow", string.Empty, "继承C#层Window的Show函数");
                AddMethod("OnHide", string.Empty, "继承C#层Window的Hide函数");
                AddMethod("OnUpdate", "deltaTime", "继承C#层Window的Update函数");
                AddMethod("OnExchangeData", "id,data", "继承C#层Window的ExchangeData函数");
                InsertLine(ref LastLine, "--{0}:请在此处结束添加您的方法", end_class_method);
                ReturnClass();
            }

            /// <summary>
            /// Unlike the Window script, this also opens an empty block between
            /// BEGIN_MESSAGE_DEFINE and END_MESSAGE_DEFINE, so AddMessage has a marker to insert
            /// above.
            /// </summary>
            void CreateModule()
            {
                InsertLine(ref LastLine, "require \"core.LMessage\"");
                InsertLine(ref LastLine, "require \"core.LModule\"");
                InsertLine(ref LastLine, string.Empty);
                BeginClass();
                EndClass();
                InsertLine(ref LastLine, "--{0}:请在此处开始添加您的方法", begin_class_method);
                AddMethod("OnLoad", string.Empty, "模块加载");
                AddMethod("OnUnload", string.Empty, "模块卸载");
                InsertLine(ref LastLine, "--{0}:请在此处结束添加您的方法", end_class_method);
                InsertLine(ref LastLine, string.Empty);
                InsertLine(ref LastLine, "--{0}:请在此处开始添加您的报文", begin_message_define);
                InsertLine(ref LastLine, string.Empty);
                InsertLine(ref LastLine, "--{0}:请在此处结束添加您的报文", end_message_define);
                ReturnClass();
            }

            public void Create(string name, string summary, string author)
            {
                Declare(name, summary, author);

                // Any Type other than "Window" produces a module script.
                if (Type == "Window")
                {
                    CreateWindow();
                }
                else
                {
                    CreateModule();
                }
            }

            public void Flush()
            {
                // Overwrites the whole file with the current LineList.
                File.WriteAllLines(FilePath, LineList.ToArray());
            }
        }

        /// <summary>
        /// Scripts keyed by name plus type, for example "Bag" and "Window" give "BagWindow".
        /// CreateLua and LoadLua add entries and RemoveLua removes them.
        /// </summary>
        static Dictionary<string, LuaScript> m_LuaScriptMap = new Dictionary<string, LuaScript>();
        public static int SelectIndex = 0;

        /// <summary>
        /// Rejects an empty name or author and any name already in the map. The path is built by
        /// plain concatenation, so folderPath must end with a separator. The script is then
        /// generated, written, parsed and registered.
        /// </summary>
        public static bool CreateLua(string folderPath, string luaName, string luaType, string author, string summary)
        {
            if (luaName == string.Empty)
            {
                Debugger.LogError("创建失败:请输入脚本名称");
                return false;
            }

            if (author == string.Empty)
            {
                Debugger.LogError("创建失败:请输入您的大名");
                return false;
            }

            string luaFullName = luaName + luaType;

            LuaScript lua;
            if (m_LuaScriptMap.TryGetValue(luaFullName, out lua))
            {
                Debugger.LogError("创建失败:当前项目已存在脚本[{0}]", luaFullName);
                return false;
            }

            string filePath = string.Format("{0}{1}.lua", folderPath, luaFullName);
            lua = new LuaScript(filePath, luaType);
            lua.Create(luaName, summary, author);
            lua.Flush();
            lua.Parse();
            m_LuaScriptMap.Add(luaFullName, lua);
            return true;
        }

        /// <summary>
        /// Deletes the file at the registered path and drops the map entry; a name that is not
        /// registered only logs a warning.
        /// </summary>
        public static void RemoveLua(string folderPath, string luaName, string luaType)
        {
            string luaFullName = luaName + luaType;
            LuaScript lua;
            if(m_LuaScriptMap.TryGetValue(luaFullName, out lua))
            {
                File.Delete(lua.FilePath);
                m_LuaScriptMap.Remove(luaFullName);
                return;
            }

            Debugger.LogWarning("脚本[{0}]不存在!", luaFullName);
        }

        /// <summary>
        /// Registers a script on its first load and reparses it on every call, so repeated loads
        /// refresh an existing entry from disk.
        /// </summary>
        public static void LoadLua(string folderPath, string luaName, string luaType)
        {
            string luaFullName = luaName + luaType;
            string filePath = string.Format("{0}{1}.lua", folderPath, luaFullName);
            LuaScript lua;
            if(!m_LuaScriptMap.TryGetValue(luaFullName, out lua))
            {
                lua = new LuaScript(filePath, luaType);
                m_LuaScriptMap.Add(luaFullName, lua);
            }
            lua.Parse();
        }

        /// <summary>
        /// Returns null when nothing is registered under name plus type.
        /// </summary>
        public static LuaScript GetLuaScript(string luaName, string luaType)
        {
            LuaScript lua = null;
            string luaFulllName = luaName + luaType;
            m_LuaScriptMap.TryGetValue(luaFulllName, out lua);
            return lua;
        }

        /// <summary>
        /// Writes LineList the same way Flush does; for a script that is not registered it does
        /// nothing.
        /// </summary>
        public static void SaveLuaScript(string luaName, string luaType)
        {
            LuaScript lua;
            string luaFullName = luaName + luaType;
            if(m_LuaScriptMap.TryGetValue(luaFullName, out lua))
            {
                File.WriteAllLines(lua.FilePath, lua.LineList.ToArray());
            }
        }
    }
}
