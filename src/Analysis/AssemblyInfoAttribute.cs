using System;
using System.Reflection;
using System.Runtime.CompilerServices;
#if NET40
using System.Security;
using System.Security.Permissions;
[assembly: SecurityPermission( SecurityAction.RequestMinimum, UnmanagedCode = true )]
#endif
#if SHARED_COMMERCIAL
[assembly: Analysis.AssemblyInfo( "PRODUCT" + "=" + "Console" )]
#else
[assembly: Analysis.AssemblyInfo( "PRODUCT" + "=" + "CameraEngine" )]
#endif

namespace Analysis
{
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public class AssemblyInfoAttribute : Attribute
{
	public AssemblyInfoAttribute(string str)
	{
	}
}
}
