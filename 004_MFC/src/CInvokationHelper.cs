/*
 * Sets a property or calls a method on a control by name through reflection, running the call on
 * the control's own thread when needed. Each public static entry point checks InvokeRequired; if
 * true, it hands an instance method to Control.Invoke with a packed argument array, which waits
 * until the UI thread has run it. Otherwise it makes the same call directly. A property or method
 * that isn't found is silently skipped.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

class CInvokationHelper {

	protected delegate void InvokeUpdateCtrlProperty(object ctrl, string property, object val);

	protected void UpdateCtrlProperty(object ctrl, string property, object val)
	{
		PropertyInfo          prop = null;

        prop = ctrl.GetType().GetProperty(property);
		if (prop != null)
		{
            prop.SetValue(ctrl, val, null);
		}
	}

    /// <summary>
    /// ctrl only picks the thread; the property is set on objToChange, which may be any object
    /// owned by that control.
    /// </summary>
    public static void UpdateControlProperty(Control ctrl, object objToChange, string property, object val)
    {
        Object[] objA = null;
        CInvokationHelper objHelper = null;

        objA = null;

        objHelper = new CInvokationHelper();

	    if (ctrl.InvokeRequired)
	    {
            objA = new Object[] { objToChange, property, val };
            ctrl.Invoke(new InvokeUpdateCtrlProperty(objHelper.UpdateCtrlProperty), objA);
	    }
	    else
	    {
	        objHelper.UpdateCtrlProperty(objToChange, property, val);
	    }
    
    }


    public static void UpdateControlProperty(Control ctrl, string property, object val)
    {
        Object[] objA = null;
        CInvokationHelper objHelper = null;

        objA = null;
        objHelper = new CInvokationHelper();

        if (ctrl.InvokeRequired)
        {
            objA = new Object[] {ctrl, property, val};
            ctrl.Invoke(new InvokeUpdateCtrlProperty(objHelper.UpdateCtrlProperty), objA);
        }
        else
        {
            objHelper.UpdateCtrlProperty(ctrl, property, val);
        }
    
    }

	protected delegate void InvokeMethodeCtrl(object ctrl, string method, object[] args);

	protected void CallMethodeCtrl(object ctrl, string method, object[] args)
	{
		int					idx;
        Type[] argTypes = null;
		MethodInfo          methode = null;
        object[] argArr;

        methode = null;

        argTypes = null;

        // With arguments, the overload is chosen by their runtime types, so passing an int finds a
        // method taking Int32 but not one taking long. A null argument has no runtime type; it fits
        // any parameter that takes null.
        if ((args != null) && (args.Length > 0))
		{
			// determine the parameter types
			argTypes = new Type[args.Length];
			idx = 0;
            argArr = args;
            foreach(var arg in args)
            {
                argTypes[idx] = (arg != null) ? arg.GetType() : null;
                idx++;
            }
		}

        // With no arguments, the method is looked up by name alone.
        if (argTypes == null)
        {
            methode = ctrl.GetType().GetMethod(method);
        }
        else if (Array.IndexOf(argTypes, null) >= 0)
        {
            methode = Array.Find(ctrl.GetType().GetMethods(), m => (m.Name == method) && (m.GetParameters().Length == argTypes.Length)
                && Array.TrueForAll(m.GetParameters(), p => (argTypes[p.Position] == null)
                    ? (!p.ParameterType.IsValueType || (Nullable.GetUnderlyingType(p.ParameterType) != null))
                    : p.ParameterType.IsAssignableFrom(argTypes[p.Position])));
        }
        else
        {
            methode = ctrl.GetType().GetMethod(method, argTypes);
        }

		if (methode != null)
		{
            methode.Invoke(ctrl, args);
    	}
	}


    public static void InvokeMethodCtrlArray(Control ctrl, string method, object[] methodargs)
    {
        Object[] ObjArr = null;
        CInvokationHelper objHelper = null;

        ObjArr = null;

        objHelper = new CInvokationHelper();

        if (ctrl.InvokeRequired)
        {
            ObjArr = new Object[] { ctrl, method, methodargs};
            ctrl.Invoke(new InvokeMethodeCtrl(objHelper.CallMethodeCtrl), ObjArr);
        }
        else
        {
            objHelper.CallMethodeCtrl(ctrl, method, methodargs);
        }
    

    }

	// default handling of the parameters for controls to invoke
	public static void InvokeMethodCtrl(Control ctrl, string method, params object[] methodargs)
	{
		object[]			args = null;
        int idx;

        args = null;

        // An empty params list leaves args null, so CallMethodeCtrl looks the method up by name
        // only.
        if ((methodargs != null) && (methodargs.Length > 0))
		{
    		args = new Object[methodargs.Length];
		}
  		for(idx=0; (args!=null) && (idx<methodargs.Length); idx++)
		{
			args[idx]=methodargs[idx];
		}

        InvokeMethodCtrlArray(ctrl, method, args);
	}


};
