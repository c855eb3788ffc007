/*
 * Calls a method, chosen by reflection, on a component of the graph's engine object, or of its
 * prefab when there is no engine. getPropertyOptions offers "Type.Method" names from components
 * whose type carries LogicEngineClass and whose methods pass compatibleMethod. Choosing one in
 * MethodName triggers refreshMethod, which rebuilds Out sockets from the method's
 * LogicEngineMethod attributes and properties from its parameters. onActivate reads those
 * properties by parameter name, appends a MessageCallback and invokes the method, which later
 * calls back with a socket name to propagate through.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;


[System.Serializable]
public class LEBCallMethod : LEBlock 
{
	/// <summary>
	/// Type of the last parameter every callable method takes; the method invokes it with one of
	/// its socket names and an optional value to send a signal out of this block.
	/// </summary>
	public delegate void MessageCallback(string socket, object value = null);
	
	/// <summary>
	/// Option list built on the first request for MethodName and reused afterwards.
	/// </summary>
	[System.NonSerialized]
	private string[] metodsName;
	
	/// <summary>
	/// LEStringOptions taken from string parameters, keyed by parameter name; getPropertyOptions
	/// serves them and checks the dictionary for null.
	/// </summary>
	[System.NonSerialized]
	Dictionary<string, LEStringOptions> stringOptions = new Dictionary<string, LEStringOptions>();
	
    public LEBCallMethod() : base()  
    {
		
    }
	
   
    public override void setup()
	{
		addProperty("MethodName", LEBlockPropertyType.PTMethod);
	}
	
	public override void init()
	{
	}

	public override void onPropertyValueChange (string name)
	{
		if (name == "MethodName")
			refreshMethod();
	}
	
	public override string[] getPropertyOptions(string name)
	{
		// With neither an engine nor a prefab there are no components to inspect, so no options
		// are offered.
		if (parentState.parentGraph.myEngine == null && parentState.parentGraph.myPrefab==null)
			return null;
			
		if (name == "MethodName")
		{
			if (metodsName == null)
			{
				List<string> met = new List<string>();
				Component[] comps = null;
				// The engine instance takes precedence over the prefab, here and in getComponent.
				if (parentState.parentGraph.myEngine != null)
					comps = parentState.parentGraph.myEngine.GetComponents<Component>();
				else
					comps = parentState.parentGraph.myPrefab.GetComponents<Component>();
		
				foreach(Component cmp in comps)
				{
					if (cmp == null)
						continue;	
						
					//GET ONLY LOGIC ENGINE CLASSES
					if (cmp.GetType().GetCustomAttributes(typeof(LogicEngineClass), false).Length == 0)
						continue;

					MethodInfo[] ms = cmp.GetType().GetMethods();
					foreach(MethodInfo m in ms)
					{
						if (!compatibleMethod(m))
							continue;
							
						// Entries have the form "Namespace.Type.Method", which getMethodInfo and
						// getComponent split back apart at the last dot.
						met.Add (cmp.GetType().ToString() + "." + m.Name);
					}
						
				}
				metodsName = met.ToArray();
			}
			return metodsName;
		}
		if (stringOptions != null && stringOptions.ContainsKey(name) )
				return stringOptions[name].options;
				
		return null;
	}
	
	MethodInfo getMethodInfo()
	{
		string met = getPropertyMethod ("MethodName");
		if (met == string.Empty)
			return null;
			
		string ClassName = string.Empty;
		string[] split = met.Split(new char[] {'.'}); //klass.method
		
		// Everything before the last segment is rejoined as the type name, so "A.B.Foo.Bar" gives
		// type "A.B.Foo" and method "Bar".
		for (int i = 0; i < (split.Length-1); i++)
		{
			if (i>0)
				ClassName +=".";
			ClassName +=split[i];
		}
		
		// System.Type.GetType returns null for a name it cannot resolve, and this method then
		// returns null.
		System.Type type = System.Type.GetType(ClassName);
		if (type == null)
			return null;
			
		// Looking up by name alone throws AmbiguousMatchException if the type has overloads with
		// that name.
		MethodInfo methodInfo = type.GetMethod(split[split.Length -1]);
		
		return methodInfo;
	}
	
	/// <summary>
	/// Resolves the type name the same way as getMethodInfo, then fetches that component from the
	/// engine or prefab.
	/// </summary>
	Component getComponent ()
	{
		string met = getPropertyMethod ("MethodName");
		if (met == string.Empty)
			return null;
			
		string ClassName = string.Empty;
		string[] split = met.Split(new char[] {'.'}); //klass.method
		
		for (int i = 0; i < (split.Length-1); i++)
		{
			if (i>0)
				ClassName +=".";
			ClassName +=split[i];
		}
		
		if (parentState.parentGraph.myEngine != null)
			return parentState.parentGraph.myEngine.GetComponent(System.Type.GetType(ClassName));
		else
			return parentState.parentGraph.myPrefab.GetComponent(System.Type.GetType(ClassName));
	}
	
	/// <summary>
	/// Rebuilds the block for the chosen method. It first removes every socket and every property
	/// except MethodName, so links and values set for the previous method are lost.
	/// </summary>
	void refreshMethod()
	{

		//limpa os sockets e options
		stringOptions = new Dictionary<string, LEStringOptions>();
		List<LESocket> sks = new List<LESocket>(sockets.Values);
		foreach(LESocket sock in sks)
		{
			sock.disconnect();
			sockets.Remove(sock.name);	
		}
		
		// Keys are copied first because removing entries while enumerating the dictionary would
		// throw.
		List<string> props = new List<string>();
		foreach(string s in properties.Keys)
		{
			if (s != "MethodName")
				props.Add(s);
		}
		
		foreach(string s in props)
			properties.Remove(s);
		
		
		//pega o metodo
		MethodInfo methodInfo = getMethodInfo();
		if (methodInfo == null)
			return;
			
		if (!compatibleMethod(methodInfo))
		{
			Debug.LogError("method incompatible");
			return;
		}
		
		
		//preenche os sockets
		object[] methodCustomAttributes = methodInfo.GetCustomAttributes(false);
		foreach(object att in methodCustomAttributes)
		{
			if (att is LogicEngineMethod)
			{ 
				// Each name listed in a LogicEngineMethod attribute becomes an Out socket typed
				// with that attribute's returnType.
				foreach (string sockName in ((LogicEngineMethod)att).sockets)
					addSocket(sockName, LESocketType.Multiple, ((LogicEngineMethod)att).returnType, LESocketMode.Out);
			}	
		}
		
		//preenche as properties		
		ParameterInfo[] paramsInfo = methodInfo.GetParameters();
		List<ParameterInfo> l = new List<ParameterInfo>(paramsInfo);
		// Sorting by Position keeps the properties in parameter declaration order.
		l.Sort( delegate(ParameterInfo p1, ParameterInfo p2) { return p1.Position.CompareTo(p2.Position); }  );
		foreach(ParameterInfo info in l)
		{
			// The callback is supplied at invocation time, so it gets no property.
			if (info.ParameterType ==typeof(MessageCallback))
				continue;
			
			// compatibleMethod has already rejected parameter types without a property type, which
			// the cast below relies on.
			LEBlockPropertyType?  propType = LEBProperty.getPropertyType(info.ParameterType);
			LEGameUnitFilter[] gameUnitFilter = (LEGameUnitFilter[])info.GetCustomAttributes(typeof (LEGameUnitFilter), false);
			// A GameUnit parameter with an LEGameUnitFilter attribute uses the first filter; every
			// other parameter gets a plain property of the mapped type.
			if (propType == LEBlockPropertyType.PTGameUnit && gameUnitFilter!=null && gameUnitFilter.Length >= 1)
			{
				addPropertyGameUnit(info.Name, gameUnitFilter[0].filter);
			}
			else
				addProperty(info.Name, (LEBlockPropertyType)propType);
			
			if (propType == LEBlockPropertyType.PTString)
			{
				LEStringOptions[] opts = (LEStringOptions[])info.GetCustomAttributes(typeof (LEStringOptions), false);
				if (opts != null && opts.Length >= 1)
				{
					stringOptions.Add(info.Name, opts[0]);
				}
			}
		}
	}
	
	/// <summary>
	/// A method qualifies only if its last parameter is a MessageCallback and every other parameter
	/// maps to a property type. For example, (int, string, MessageCallback) passes, while (int) and
	/// (MessageCallback, int) fail, as does a method with no parameters.
	/// </summary>
	bool compatibleMethod(MethodInfo method)
	{
		ParameterInfo[] paramsInfo = method.GetParameters();
		bool foundCallback = false;
		
		for (int cnt = 0; cnt < paramsInfo.Length; cnt++)
		{
			
			if (paramsInfo[cnt].ParameterType == typeof(LEBCallMethod.MessageCallback) && paramsInfo[cnt].Position== (paramsInfo.Length-1))
			{
				foundCallback = true;
				continue;
			}
			
			//invalid param
			LEBlockPropertyType?  propType = LEBProperty.getPropertyType(paramsInfo[cnt].ParameterType);
			if (propType == null)
				return false;
		}
		
		
		return foundCallback;
	}

	
	public override bool onActivate()
	{
		
		MethodInfo methodInfo = getMethodInfo();
		if (methodInfo == null)
		{
			Debug.LogError("Method not found: " + getPropertyMethod("MethodName"));
			return false;
		}
		
		MessageCallback callback = new LEBCallMethod.MessageCallback(this.callback);
		
		List <object> parameters = new List<object>();
		
		// GetParameters is in declaration order, so values line up with the method's signature; a
		// property missing for a name yields whatever getPropertyValue returns.
		foreach(ParameterInfo info in methodInfo.GetParameters())
		{
			if (info.ParameterType != typeof(MessageCallback))
				parameters.Add (getPropertyValue(info.Name));
		}
		// The callback goes last, the position compatibleMethod requires.
		parameters.Add(callback);

		Component component = getComponent();
		if (component == null)
		{
			Debug.LogError("component not found on object: " + parentState.parentGraph.myEngine.name + " -> "+getPropertyMethod("MethodName"));
			return false;
		}
		
		// Invoke wraps exceptions from the called method; they are logged here and not rethrown,
		// so activation still returns normally.
		try
		{
			methodInfo.Invoke (component, parameters.ToArray());
		}
		catch(System.Exception e)
		{
			Debug.LogError("Exception in CallMethod for \"" + getPropertyMethod("MethodName") + "\":");
			Debug.LogException(e);
		}
		
		return false;
	}
	
	/// <summary>
	/// The invoked method may keep the delegate and call it later, not only during Invoke; each
	/// call propagates the given value out of the named socket.
	/// </summary>
	void callback(string socket, object value)
	{
		propagate(socket, true, value);
	}
	
	public override string stringInfo()
	{
		return "CallMethod: " + getPropertyString("MethodName");	
	}
	
	public override void  reset()
	{

	}
	

}
