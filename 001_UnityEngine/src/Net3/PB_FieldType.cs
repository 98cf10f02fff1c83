/*
 * Members take implicit values in declared order, type_bool 0 through type_double 17, so inserting
 * or moving one renumbers every member after it.
 */
namespace Net3
{
/// <summary>
/// 字段类型, 按 encodeValue 的顺序编号. 协议描述中字段的第六项就是这个编号.
/// </summary>
public enum PB_FieldType
{
    type_bool,
    type_int8,
    type_uint8,
    type_uint,
    type_int,
    type_long,
    type_float00,
    type_string,
    type_bytes,
    type_user,
    type_int16,
    type_uint16,
    type_int32,
    type_uint32,
    type_int64,
    type_uint64,
    type_float,
    type_double,
}
}
