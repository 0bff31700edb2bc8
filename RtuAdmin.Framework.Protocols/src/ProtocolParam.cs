namespace RtuAdmin.Framework.Protocols
{
	/// <summary>
	/// A named protocol setting with its default value and the text that describes it.
	/// </summary>
	public class ProtocolParam
	{
        /// <summary>
        /// Protocol param constructor
        /// </summary>
        /// <param name="paramName">Param name string</param>
        /// <param name="defaultValue">Param default value</param>
        /// <param name="description">Param description string</param>
        public ProtocolParam(string paramName, object defaultValue, string description = "")
        {
            ParamName = paramName;
            DefaultValue = defaultValue;
            Description = description;
        }

        public object DefaultValue;

        public string Description;

        public string ParamName;

        /// <summary>
        /// Copies into the specified destination.
        /// </summary>
        /// <param name="destination">Destination parameter</param>
        public void CopyInto(ProtocolParam destination)
        {
            // A null destination is ignored without error.
            if (destination != null)
            {
                // Name and description must not be null here, or the call throws.
                destination.ParamName = (string)this.ParamName.Clone();
                // The default value is assigned by reference, so the destination shares the same
                // object as this one.
                destination.DefaultValue = this.DefaultValue;
                destination.Description = (string)this.Description.Clone();
            }
        }
	  }
}
