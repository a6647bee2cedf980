/*
 * Makes dependent assemblies load from this assembly's own folder and starts the control's runtime
 * only once. InitInstance must run first, because it records that folder and hooks
 * AssemblyResolve. InitActiveX starts the runtime at most once, tracked by a shared static flag.
 */
using System;
using System.Reflection;
using System.IO;
using qualelia.Client;

class ManagedHelper 
{

    static String basePath;

    static Boolean activeXInitialized = false;

    public static void InitInstance()
    {
        activeXInitialized = false;
        // resolving the dependent assemblies from the control's directory is required for all code in this assembly
        // so this is the first thing that has to happen 
        basePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
    }

    public static void ExitInstance()
    {
        if (activeXInitialized)
            CPdaActiveXStartup.ExitInstance();
    }

    public static Boolean IsActiveXInitialized
    {
        get { return activeXInitialized; }
    }

    public static void InitActiveX()
    {
        if (!activeXInitialized)
        {
            // The flag is set before the call, so a startup that throws is not retried.
            activeXInitialized = true;
            CPdaActiveXStartup.InitInstance();
        }
    }

    static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        String asName = args.Name.Split(',')[0];
        String searchString = Path.Combine(basePath, asName + ".dll");

        if (File.Exists(searchString))
            return Assembly.LoadFile(searchString);

        searchString = Path.Combine(basePath, asName + ".exe");
        if (File.Exists(searchString))
            return Assembly.LoadFile(searchString);

        return null;
    }

}
