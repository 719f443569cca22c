using System;

using Xi.Common;
using Xi.Contracts.Data;
using Xi.Contracts.Constants;

namespace Xi.Client.ApiClasses
{
    /// <summary>
    /// An XiInstanceId instance is the result of successfully creating an instance of
    /// an InstanceType on a Xi Server.
    /// </summary>
    public class XiInstanceIdResult
    {
        /// <summary>
        /// The InstanceId of the newly create Xi Instance. All Xi Iterators and
        /// Xi Navigators share the same InstanceId type. The relationship between
        /// Iterators and Navigators is accomplished through the Thesaurus helper
        /// functions.
        /// </summary>
        public InstanceId InstanceId;

        /// <summary>
        /// The result code from the creating operation. A value of 0 indicates
        /// success and is the same value as ResultCodes.Xi_Op_Status.s_ok. A
        /// value of 1 indicates success with additional information and is equivalent
        /// to ResultCodes.Xi_Op_Status.s_warning. All other values indicate an error,
        /// and the InstanceId will have an invalid value.
        /// </summary>
        public uint ResultCode;

        /// <summary>
        /// A simple constructor. Instances of this class are normally created internally
        /// so this constructor is provided for diagnostic reasons only.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="resultCode"></param>
        public XiInstanceIdResult(InstanceId instanceId, UInt32 resultCode)
        {
            // Both values are stored as given, with no check between them. Callers should test
            // ResultCode for 0 or 1 before trusting InstanceId.
            this.InstanceId = instanceId;
            this.ResultCode = resultCode;
        }
    }
}
