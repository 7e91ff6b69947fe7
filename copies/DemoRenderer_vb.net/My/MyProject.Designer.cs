namespace DemoRenderer_vb.net.My
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0"), global::Microsoft.VisualBasic.HideModuleName, global::Microsoft.VisualBasic.CompilerServices.StandardModule]
    internal sealed class MyProject
    {
        private readonly static global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyApplication> m_AppObjectProvider = new global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyApplication>();
        private readonly static global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyComputer> m_ComputerObjectProvider = new global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyComputer>();
        private readonly static global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User>();
        private static global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyProject.MyForms> m_MyFormsObjectProvider = new global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyProject.MyForms>();
        private readonly static global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyProject.MyWebServices> m_MyWebServicesObjectProvider = new global::DemoRenderer_vb.net.My.MyProject.ThreadSafeObjectProvider<global::DemoRenderer_vb.net.My.MyProject.MyWebServices>();

        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Application")]
        internal static global::DemoRenderer_vb.net.My.MyApplication Application
        {
            [global::System.Diagnostics.DebuggerHidden]
            get
            {
                return global::DemoRenderer_vb.net.My.MyProject.m_AppObjectProvider.GetInstance;
            }
        }

		[global::System.ComponentModel.Design.HelpKeywordAttribute("My.Computer")]
		internal static global::DemoRenderer_vb.net.My.MyComputer Computer
		{
			[global::System.Diagnostics.DebuggerHidden]
			get
			{
				return global::DemoRenderer_vb.net.My.MyProject.m_ComputerObjectProvider.GetInstance;
			}
		}

        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.User")]
        internal static global::Microsoft.VisualBasic.ApplicationServices.User User
        {
            [global::System.Diagnostics.DebuggerHidden]
            get
            {
                return global::DemoRenderer_vb.net.My.MyProject.m_UserObjectProvider.GetInstance;
            }
        }

        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Forms")]
        internal static global::DemoRenderer_vb.net.My.MyProject.MyForms Forms
        {
            [global::System.Diagnostics.DebuggerHidden]
            get
            {
                return global::DemoRenderer_vb.net.My.MyProject.m_MyFormsObjectProvider.GetInstance;
            }
        }

        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.WebServices")]
        internal static global::DemoRenderer_vb.net.My.MyProject.MyWebServices WebServices
        {
            [global::System.Diagnostics.DebuggerHidden]
            get
            {
                return global::DemoRenderer_vb.net.My.MyProject.m_MyWebServicesObjectProvider.GetInstance;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::Microsoft.VisualBasic.MyGroupCollection("System.Windows.Forms.Form", "Create__Instance__", "Dispose__Instance__", "My.MyProject.Forms")]
        internal sealed class MyForms
        {
			public global::DemoRenderer_vb.net.RendererDemo m_RendererDemo;

			[global::System.Diagnostics.DebuggerHidden()]
			private static T Create__Instance__<T>(T Instance) where T : global::System.Windows.Forms.Form, new()
			{
				bool SetProjectError(global::System.Exception exception)
				{
					global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(exception);
					return true;
				}

				if (Instance is null || Instance.IsDisposed)
				{
					if (m_FormBeingCreated is not null)
					{
						if (m_FormBeingCreated.ContainsKey(typeof(T)) == true)
						{
							throw new global::System.InvalidOperationException(global::Microsoft.VisualBasic.CompilerServices.Utils.GetResourceString("WinForms_RecursiveFormCreate"));
						}
					}
					else
					{
						m_FormBeingCreated = new global::System.Collections.Hashtable();
					}
					m_FormBeingCreated.Add(typeof(T), null);
					try
					{
						try
						{
							return new T();
						}
						catch (global::System.Reflection.TargetInvocationException ex) when (SetProjectError(ex) && ex.InnerException is not null)
						{
							throw new global::System.InvalidOperationException(global::Microsoft.VisualBasic.CompilerServices.Utils.GetResourceString("WinForms_SeeInnerException", ex.InnerException.Message), ex.InnerException);
						}
					}
					finally
					{
						m_FormBeingCreated.Remove(typeof(T));
					}
				}
				return Instance;
			}

			[global::System.Diagnostics.DebuggerHidden()]
			private void Dispose__Instance__<T>(ref T instance) where T : global::System.Windows.Forms.Form
			{
				instance.Dispose();
				instance = null;
			}

			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			[global::System.Diagnostics.DebuggerHidden()]
			public MyForms()
			{
			}

			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			public override bool Equals(object o)
			{
				return base.Equals(global::System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(o));
			}

			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			internal new global::System.Type GetType()
			{
				return typeof(global::DemoRenderer_vb.net.My.MyProject.MyForms);
			}

			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			public override string ToString()
			{
				return base.ToString();
			}

			[global::System.ThreadStatic()]
			private static global::System.Collections.Hashtable m_FormBeingCreated;

			public global::DemoRenderer_vb.net.RendererDemo RendererDemo
			{
				get
				{
					this.m_RendererDemo = Create__Instance__(this.m_RendererDemo);
					return this.m_RendererDemo;
				}
				set
				{
					if (value == this.m_RendererDemo)
						return;
					if (value is not null)
					{
						throw new global::System.ArgumentException("Property can only be set to Nothing");
					}
					this.Dispose__Instance__(ref this.m_RendererDemo);
				}
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::Microsoft.VisualBasic.MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        internal sealed class MyWebServices
        {
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::System.Diagnostics.DebuggerHidden]
            public override bool Equals(object o)
            {
                return base.Equals(global::System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(o));
            }

            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::System.Diagnostics.DebuggerHidden]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::System.Diagnostics.DebuggerHidden]
            internal new global::System.Type GetType()
            {
                return typeof(global::DemoRenderer_vb.net.My.MyProject.MyWebServices);
            }

            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never), global::System.Diagnostics.DebuggerHidden]
            public override string ToString()
            {
                return base.ToString();
            }

			[global::System.Diagnostics.DebuggerHidden()]
			private static T Create__Instance__<T>(T instance) where T : new()
            {
                if ((object)instance == null)
                    return new T();
                return instance;
            }

			[global::System.Diagnostics.DebuggerHidden()]
			private void Dispose__Instance__<T>(ref T instance)
            {
                instance = default;
            }

			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			[global::System.Diagnostics.DebuggerHidden()]
			public MyWebServices() : base()
            {
            }
		}

        [global::System.Runtime.InteropServices.ComVisible(false), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        internal sealed class ThreadSafeObjectProvider<T> where T : new()
        {
            [global::System.ThreadStatic]
            private static T m_ThreadStaticValue;

            internal T GetInstance
            {
                [global::System.Diagnostics.DebuggerHidden()]
                get
                {
                    if (m_ThreadStaticValue == null)
                    {
                        m_ThreadStaticValue = new T();
                    }
                    return m_ThreadStaticValue;
                }
            }

			[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
			[global::System.Diagnostics.DebuggerHidden()]
			public ThreadSafeObjectProvider() : base()
            {
            }
        }
    }
}
