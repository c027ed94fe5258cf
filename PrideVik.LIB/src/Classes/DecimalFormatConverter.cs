using System;
using Newtonsoft.Json;
using System.Threading;
using Newtonsoft.Json.Serialization;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// This class is needed to replace , with the current culture's decimal separator in decimal values so that the values can be exported as a json file
    /// </summary>
    public class DecimalFormatConverter : JsonConverter
    {
        #region JsonConverter Member

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        /// <summary>
        /// Only strings containing a comma that parse as a number after the swap are changed; for
        /// example "1,5" becomes "1.5" under a culture whose separator is a dot, while other text
        /// is written unchanged.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            double dbl;
            if (value.ToString().Contains(",") && double.TryParse(value.ToString().Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator), out dbl))
                writer.WriteValue(value.ToString().Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            else
                writer.WriteValue(value.ToString());


        }


        /// <summary>
        /// Write-only converter; reading is left to the default handling.
        /// </summary>
        public override bool CanRead
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
