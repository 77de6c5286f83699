using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Sdk;

/// <summary>Every test fails when the game printed an exception during it, as a run's exit status does.</summary>
public class NoExceptionsAttribute : BeforeAfterTestAttribute
{
    public override void After(MethodInfo methodUnderTest) { Assert.Equal(0, Engine.ExceptionCount); }
}
