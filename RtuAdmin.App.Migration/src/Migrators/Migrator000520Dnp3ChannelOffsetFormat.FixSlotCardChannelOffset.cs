namespace RtuAdmin.App.Migration.Migrators
{
	public partial class Migrator000520Dnp3ChannelOffsetFormat
	{
		private partial class Dnp3SlotCardChannelOffsetFormatMigrator
		{
			/// <summary>
			/// Rewrites the reference at index into "slot:channel:offset" form. In the
			/// channel-offset format the second part is the offset ("1:100" becomes "1:-1:100"),
			/// otherwise it is the channel ("2:3" becomes "2:3:-1"). A value with no parts to map
			/// becomes NoMapping; one with three or more parts is left as it is.
			/// </summary>
			private void FixSlotCardChannelOffset(int index)
			{
				if (index >= _values.Length)
				{
					return;
				}
				var fields = _values[index].Split(':');
				if (fields.Length > 2)
				{
					return;
				}
				var value = fields.Length == 1
					? NoMapping
					: _channelOffsetFormat
						? string.Format("{0}:-1:{1}", fields[0], fields[1])
						: string.Format("{0}:{1}:-1", fields[0], fields[1]);
				_logger.Trace("Reference '{0}' becomes '{1}'.", _values[index], value);
				_values[index] = value;
			}
		}
	}
}
