using System;

// ReSharper disable InheritdocConsiderUsage
namespace LorneTra.GeneralScope.Annotations
{
    /// <summary>
    /// When applied to a target element, specifies a pattern for strings that
    /// can be used as formatting strings for that element. If such an element
    /// is passed as argument to a method that expects a format string, the
    /// <see cref="StringFormatMethodAttribute"/> annotation can be
    /// used to trigger format string validity checks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// The formatParameterName is the name of the parameter that holds the format string.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            _myFormatParameterName = formatParameterName;
        }

        readonly string _myFormatParameterName;

        public string FormatParameterName { get { return _myFormatParameterName; } }
    }

    /// <summary>
    /// Indicates the type of parameter check used in Assertion method.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE = 0,

        /// <summary>
        /// Indicates that the marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE = 1,

        /// <summary>
        /// Indicates that the marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL = 2,

        /// <summary>
        /// Indicates that the marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL = 3
    }

    /// <summary>
    /// Specify what is considered to be used implicitly for marked
    /// classes or their members (e.g. properties, methods).
    /// </summary>
    /// <example><code>
    /// [UsedImplicitly(ImplicitUseKindFlags.Access)] - members of entity marked with this attribute
    ///                                                 are considired as used implicitly even if they
    ///                                                 are not using in code
    /// 
    /// [UsedImplicitly] or [UsedImplicitly(ImplicitUseKindFlags.Default)] - class, its methods and
    ///                                                                      implicitly created instances are marked as used implicitly
    /// </code></example>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// The combined flags 1|2|4 give 7, meaning access, assignment and instantiation are all
        /// treated as implicit use.
        /// </summary>
        Default = Access | Assign | Instantiated,
        /// <summary>Only entity marked with attribute considered used.</summary>
        Access = 1,
        /// <summary>Indicates implicit assignment to a member.</summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fields
        /// initialized or used (including any nested types). 
        /// When marked element is method then constructor is marked as used.
        /// <para>When marked element is type then including any nested types.</para>
        /// </summary>
        Instantiated = 4
    }

    /// <summary>
    /// Specifies which targets are considered used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default is declared before Itself, which is allowed because enum members may refer to
        /// members declared later; its value is 1.
        /// </summary>
        Default = Itself,
        /// <summary>
        /// Only the marked entity itself counts as used implicitly, not its members.
        /// </summary>
        Itself = 1,
        /// <summary>Members of entity marked with attribute are considired as used implicitly.</summary>
        Members = 2,
        /// <summary> Entity marked with attribute and all its members considired as used implicitly. </summary>
        WithMembers = Itself | Members
    }
}
