"""Stand-in for ixtenor.util.bitoperations: joining and splitting register values."""

from ixtenor import to_int


def coalesce(values, bytes_per_register, endianness):
    """One integer from the values of consecutive registers (lowest offset first)."""
    values = [to_int(v) for v in values]
    if endianness == "big":
        values.reverse()
    result = 0
    for i, value in enumerate(values):
        result |= value << (8 * bytes_per_register * i)
    return result


def split(value, count, bytes_per_register, endianness):
    """The inverse of coalesce: `count` register values for one integer."""
    mask = (1 << (8 * bytes_per_register)) - 1
    values = [(value >> (8 * bytes_per_register * i)) & mask for i in range(count)]
    return values[::-1] if endianness == "big" else values
