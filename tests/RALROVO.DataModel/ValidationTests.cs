/*
 * Builds the validation objects that PropertyValidation attributes declare on Account's
 * properties. The test first checks that a valid Account passes every one. It then feeds each an
 * invalid value and compares the message GetErrorInfo gives for the returned code. The attribute
 * Parameters supply the pattern and its name, the range bounds, MailValidation's flag and the
 * allowed strings.
 */
using System.Collections.Generic;
using System.Linq;
using RALROVO.DataModel.PropertyGridViews;
using RALROVO.DataModel.Validation;
using Xunit;

namespace RALROVO.Tests.DataModel
{
    /// <summary>
    /// The validation classes found on a type's properties, their flags and their messages, which
    /// come from the embedded Validation resources.
    /// </summary>
    public class ValidationTests
    {
        private class Account
        {
            [PropertyValidation(typeof(StringValidation), Parameters = new object[] { "[0-9]+", "digits" })]
            public string Code { get; set; }

            [PropertyValidation(typeof(RangedIntValidation), Parameters = new object[] { 1, 10 })]
            public int Level { get; set; }

            [PropertyValidation(typeof(MailValidation), Parameters = new object[] { false })]
            public string Mail { get; set; }

            [PropertyValidation(typeof(NotEmptyStringValidation))]
            [PropertyViewInfo(PropertyViewInfoAttribute.ValidationHint, "Give a name")]
            public string Name { get; set; }

            [PropertyValidation(typeof(EnumeratedValidation<string>), Parameters = new object[] { new[] { "red", "green" } })]
            public string Color { get; set; }
        }

        [Fact]
        public void InvalidValuesGetTheirMessages()
        {
            // Results are keyed by property name, so each property must yield exactly one
            // validation; ToDictionary throws on a duplicate key.
            Dictionary<string, IPropertyValidation> validations = PropertyValidationAttribute.GetValidationFor(typeof(Account)).ToDictionary(v => v.Property.Name);
            Account account = new Account { Code = "12", Level = 10, Mail = "a.b@example.com", Name = "n", Color = "red" };
            // Zero is the code for a valid value; Level 10 sits on the upper bound and passes, so
            // the range includes 10.
            Assert.All(validations.Values, v => Assert.Equal(0, v.Validate(account)));

            Assert.Equal("Not match digits", Message(validations["Code"], account, "12a"));
            Assert.Equal("Value must be 1-10", Message(validations["Level"], account, 11));
            // A string given to the int range check yields a type message, not a range message.
            Assert.Equal("Bad type, expected System.Int32", Message(validations["Level"], account, "11"));
            Assert.Equal("Not a valid mail address", Message(validations["Mail"], account, "a@"));
            Assert.Equal("Give a name", Message(validations["Name"], account, string.Empty));
            Assert.Equal("Not valid. Use one of strings in possible properties", Message(validations["Color"], account, "blue"));
        }

        private static string Message(IPropertyValidation validation, object target, object value)
        {
            // Validate with an explicit value checks that value in place of the property's, so
            // "12a" fails although account.Code is valid; GetErrorInfo turns the returned code
            // into the message.
            return validation.GetErrorInfo(validation.Validate(target, value));
        }
    }
}
