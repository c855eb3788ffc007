/*
 * Attribute types that tag classes, methods and parameters for the logic engine; each one only
 * stores its constructor arguments.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class LogicEngineClass : System.Attribute {
    public LogicEngineClass() : base() {}
}

[AttributeUsage(AttributeTargets.Method)]
public class LogicEngineMethod : System.Attribute {
    public readonly string[] sockets;
    public readonly Type returnType;
    /// <summary>
    /// Sockets are collected by params, so leaving them out gives an empty array.
    /// </summary>
    public LogicEngineMethod(Type _returnType, params string[] _sockets) : base() {
        sockets = _sockets;
        returnType = _returnType;
    }
}

[AttributeUsage(AttributeTargets.Parameter)]
public class LEGameUnitFilter : System.Attribute {
    public readonly string filter;
    /// <summary>
    /// Stores the filter text unchanged.
    /// </summary>
    public LEGameUnitFilter(string _filter) : base() {
        filter = _filter;
    }
}

[AttributeUsage(AttributeTargets.Parameter)]
public class LEStringOptions : System.Attribute {
    public readonly string[] options;
    /// <summary>
    /// Stores the given option strings as passed, in their order.
    /// </summary>
    public LEStringOptions(params string[] _options) : base() {
        options = _options;
    }
}
