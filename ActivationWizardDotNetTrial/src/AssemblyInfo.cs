using System.Reflection;

[assembly: AssemblyTitle(NAssemblyInfo.TitleBase + " " + NAssemblyInfo.Variant)]
[assembly: AssemblyCompany(NComponentInfo.Company)]
[assembly: AssemblyProduct(NComponentInfo.Name)]
[assembly: AssemblyCopyright("Copyright (C) " + NAssemblyInfo.CopyrightYears + " " + NVersionInfo.Company)]
[assembly: AssemblyVersion(NComponentInfo.Version + "." + NAssemblyInfo.VersionBuildRevision)]
[assembly: AssemblyInformationalVersion(NVersionInfo.DotNetVersion)]
