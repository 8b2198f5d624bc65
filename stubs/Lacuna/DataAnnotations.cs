// Stand-in for the Lacuna.DataAnnotations package (not served by any registry): the two attributes
// that Grant.Bio.Api uses, written from their uses there.
using System;
using System.ComponentModel.DataAnnotations;

namespace Lacuna.DataAnnotations
{
    /// <summary>
    /// Short code of an enum member (for example "LT" for Fingers.LeftThumb).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CodeAttribute : Attribute
    {
        public string Code { get; private set; }

        public CodeAttribute(string code)
        {
            Code = code;
        }
    }

    /// <summary>
    /// Like Required, but a value equal to the default of its type (0 for an enum) fails too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class RequiredNonDefaultAttribute : ValidationAttribute
    {
        public RequiredNonDefaultAttribute() : base("The {0} field is required.") { }

        public override bool IsValid(object value)
        {
            return value != null && !(value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));
        }
    }
}
