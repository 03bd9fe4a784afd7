/*
 * Declares two internal attributes that record nullability as bytes: NullableContextAttribute
 * holds a single flag and NullableAttribute an array of flags.
 */
using System;

namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
internal sealed class NullableContextAttribute
    : Attribute
{
    public readonly byte Flag;

    public NullableContextAttribute(byte flag) => Flag = flag;
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
internal sealed class NullableAttribute : Attribute
{
    public readonly byte[] NullableFlags;

    /// <summary>
    /// The single-flag form wraps the value in a one-element array, so readers find the flags in
    /// NullableFlags whichever constructor was used.
    /// </summary>
    public NullableAttribute(byte flag) => NullableFlags = new byte[1] { flag };
    
    public NullableAttribute(byte[] flags) => NullableFlags = flags;
}
