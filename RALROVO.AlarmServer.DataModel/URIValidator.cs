/*
 * Accepts a bound value only if its string form can construct a WCF EndpointAddress; any
 * exception, including the one from calling ToString on null, fails with that exception's message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.ServiceModel;

namespace RALROVO.AlarmServer.DataModel
{

    public class URIValidator : ValidationRule
    {

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {

            try
            {
                EndpointAddress address = new EndpointAddress(value.ToString());

            }

            catch (Exception ex)
            {

                return new ValidationResult(false, ex.Message);

            }

            return new ValidationResult(true, null);

        }

    }

}
