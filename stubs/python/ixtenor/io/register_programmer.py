"""Stand-in for ixtenor.io.register_programmer: reads and writes the device's registers."""

from ixtenor import to_int
from ixtenor.registermap import Register
from ixtenor.util.bitoperations import coalesce, split


def _register(device, target):
    if isinstance(target, Register):
        return target
    register = device.register_map.find_register(target)
    if register is None:
        raise KeyError("no register %s" % target)
    return register


class RegisterProgrammer:
    def __init__(self, device):
        self._device = device

    def read(self, *, source, length=None, memtype=None):
        """The values at an offset (a list), or the value of a register (by object or name)."""
        if isinstance(source, int):
            return self._device.device_read(source, 1 if length is None else length)
        register = _register(self._device, source)
        data = self._device.device_read(register.offset, register.length)
        return coalesce(data, register.bytes_per_register, register.endianness)

    def write(self, *, value, target, memtype=None):
        """Writes a value to the register at an offset, or to a register (by object or name)."""
        value = to_int(value)
        if isinstance(target, int):
            self._device.device_write(target, [value])
            return
        register = _register(self._device, target)
        self._device.device_write(register.offset, split(value, register.length, register.bytes_per_register,
                                                         register.endianness))


def copy_offset_to_virtual(*, offset, length, device, memtype=None):
    """Reads registers from the device into the virtual memory."""
    data = device.device_read(offset, length)
    device.virtual_memory.write_at_offset(offset, data, source="device")
    return data


def copy_register_to_virtual(name, device):
    register = _register(device, name)
    data = copy_offset_to_virtual(offset=register.offset, length=register.length, device=device)
    return coalesce(data, register.bytes_per_register, register.endianness)


def copy_bitset_to_virtual(name, device):
    field = device.datafields[name]
    copy_register_to_virtual(field.definition.register, device)
    return field.value_as_type
