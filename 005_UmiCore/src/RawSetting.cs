/*
 * One stored setting: an object id, a setting name and its value.
 */
namespace Umi.Core
{
    public class RawSetting
    {
        public string ObjectId { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public bool IsNumeric { get; set; }
    }
}
