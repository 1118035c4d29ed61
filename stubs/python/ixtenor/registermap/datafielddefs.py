"""Stand-in for ixtenor.registermap.datafielddefs: data types, their values and data field definitions."""

import enum
import re

_UNITS = {"": 1, "k": 1e3, "m": 1e6, "g": 1e9}


class Frequency:
    def __init__(self, hz):
        self.hz = float(hz)

    def display(self):
        for prefix, scale in (("G", 1e9), ("M", 1e6), ("k", 1e3)):
            if abs(self.hz) >= scale:
                return "%g %sHz" % (self.hz / scale, prefix)
        return "%g Hz" % self.hz

    def __eq__(self, other):
        return isinstance(other, Frequency) and self.hz == other.hz

    def __lt__(self, other):
        return self.hz < other.hz

    def __hash__(self):
        return hash(self.hz)

    def __str__(self):
        return self.display()


class DataType(enum.IntEnum):
    """Numbered as RICBox's DataFieldValueType."""
    unknown = 0
    unsigned_int = 1
    string = 2
    decimal = 3
    bool = 4
    frequency = 5
    signed_int = 6
    time = 7

    @staticmethod
    def to_value(text, data_type, base10=False):
        """The value of `text` as `data_type`; raises ValueError when it is not one."""
        text = str(text).strip()
        data_type = DataType(int(data_type))
        if data_type in (DataType.unsigned_int, DataType.signed_int):
            value = int(text, 10 if base10 else 0)
            if data_type == DataType.unsigned_int and value < 0:
                raise ValueError("%s is negative" % text)
            return value
        if data_type == DataType.decimal:
            return float(text)
        if data_type == DataType.bool:
            if text.lower() in ("true", "1", "yes", "on"):
                return True
            if text.lower() in ("false", "0", "no", "off"):
                return False
            raise ValueError("%s is not a bool" % text)
        if data_type == DataType.frequency:
            match = re.fullmatch(r"([-+0-9.eE]+)\s*([kKmMgG]?)(?:[hH][zZ])?", text)
            if not match:
                raise ValueError("%s is not a frequency" % text)
            return Frequency(float(match.group(1)) * _UNITS[match.group(2).lower()])
        return text


def display(value):
    if value is None:
        return ""
    if isinstance(value, Frequency):
        return value.display()
    return str(value)


class DataFieldDefinition:
    """What a data field is: its type, range (values outside it are violations), options and default."""

    def __init__(self, name, data_type, description="", functional_area="", minimum=None, maximum=None,
                 options=None, default=None, readonly=False, reserved=False, calculated_property=False,
                 violation="specsheet"):
        self.name = self.canonical_name = name
        self.data_type = int(data_type)
        self.description = description
        self.functional_area = functional_area
        self.minimum = minimum
        self.maximum = maximum
        self.options = dict(options or {})
        self.default = default
        self.readonly = readonly
        self.reserved = reserved
        self.calculated_property = calculated_property
        self.violation = violation


class BitSetDefinition(DataFieldDefinition):
    """A data field held in bits [lsb+width-1:lsb] of a register."""

    def __init__(self, name, register, lsb, width, reset=0, **kwargs):
        kwargs.setdefault("minimum", 0)
        kwargs.setdefault("maximum", (1 << width) - 1)
        super().__init__(name, DataType.unsigned_int, default=reset, **kwargs)
        self.register = register
        self.lsb = lsb
        self.width = width
        self.reset = reset
        self.offset = lsb
        self.register_canonical_name = register.canonical_name
        self.parent_offset = register.offset
        self.parent_length = register.length
        self.location = "%s[%d:%d]" % (register.canonical_name, lsb + width - 1, lsb)
        register.bitsets.append(self)


class MetadataDefinition(DataFieldDefinition):
    """A data field computed from other fields: get(device) gives its value, set(device, value) stores it."""

    def __init__(self, name, data_type, get, set=None, **kwargs):
        super().__init__(name, data_type, readonly=set is None, **kwargs)
        self.get = get
        self.set = set
