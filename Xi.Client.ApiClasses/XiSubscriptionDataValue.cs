/*
 * Holds one subscription reading: a status code, a time stamp, a value and, when copied from
 * another value, its data type id. Instances come from raw parts, from a base XiDataValue or from
 * another subscription value, and ToString joins the base class's text forms of the three
 * readings.
 */
using System;
using System.Text;

using Xi.Client.Base.API;
using Xi.Client.Credentials;
using Xi.Contracts;
using Xi.Contracts.Data;
using Xi.Contracts.Constants;

namespace Xi.Client.ApiClasses
{
    public class XiSubscriptionDataValue : XiDataValue
    {
        /// <summary>
        /// Unlike the copy constructors, this one does not assign DataTypeId.
        /// </summary>
        public XiSubscriptionDataValue(UInt32 statusCode, System.DateTime timestamp, Object value)
        {
            _statusCode = statusCode;
            _timeStamp = timestamp;
            _value = value;
        }

        internal XiSubscriptionDataValue(XiDataValue dataValue)
        {
            _statusCode = dataValue.StatusCode;
            _timeStamp = dataValue.TimeStamp;
            DataTypeId = dataValue.DataTypeId;
            _value = dataValue.Value;
        }

        internal XiSubscriptionDataValue(XiSubscriptionDataValue dataValue)
        {
            _statusCode = dataValue.StatusCode;
            _timeStamp = dataValue.TimeStamp;
            DataTypeId = dataValue.DataTypeId;
            _value = dataValue.Value;
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone carries the same status, time stamp,
        /// data type id and value.
        /// </summary>
        public XiSubscriptionDataValue Clone()
        {
            return new XiSubscriptionDataValue(this);
        }

        public override String ToString()
        {
            // Produces "Value = v Status = s Time Stamp = t", with each part taken from the base
            // class's AsString helpers.
            StringBuilder sb = new StringBuilder("Value = ");

            sb.Append(ValueAsString());
            sb.Append(" Status = ");
            sb.Append(StatusCodeAsString());
            sb.Append(" Time Stamp = ");
            sb.Append(TimeStampAsString());

            return sb.ToString();
        }
    }
}
