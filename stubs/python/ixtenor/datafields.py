"""Stand-in for ixtenor's live data fields: bit fields (BitSetLive) and computed fields (MetadataLive) over a
device's virtual memory, and the map that holds them."""

from ixtenor import Event, ReadOnlyError, to_int
from ixtenor.registermap.datafielddefs import DataType, display


class Options:
    """The named values of a field; the same object for the field's whole life."""

    def __init__(self, options):
        self._options = dict(options)
        self.options_changed = Event()

    def items(self):
        return list(self._options.items())

    def name_of(self, value):
        return self._options.get(value)

    def value_of(self, text):
        return next((v for v, n in self._options.items() if n.lower() == text.strip().lower()), None)


class DataFieldLive:
    def __init__(self, device, definition):
        self._device = device
        self.definition = definition
        self.device_id = device.device_id
        self.name = definition.name
        self.canonical_name = definition.name if device.device_id is None else device.device_id + "." + definition.name
        self.display_name = definition.name.replace("_", " ").title()
        self.options = Options(definition.options)
        self.property_changed = Event()
        self.lock_changed = Event()
        self.is_locked = False
        self._saved = self._last = None
        self._last_dirty = False

    # value_as_type and _set(value) come from the subclasses.

    @property
    def is_readonly(self):
        return self.definition.readonly

    @property
    def is_dirty(self):
        """The value differs from the one last saved or loaded."""
        return self.value_as_type != self._saved

    @property
    def min_value_as_type(self):
        return self.definition.minimum

    @property
    def max_value_as_type(self):
        return self.definition.maximum

    @property
    def min_value_display(self):
        return display(self.definition.minimum)

    @property
    def max_value_display(self):
        return display(self.definition.maximum)

    @property
    def default_value_display(self):
        return display(self.definition.default)

    @property
    def value_display(self):
        return display(self.value_as_type)

    @property
    def value_option_string(self):
        return self.options.name_of(self.value_as_type) or ""

    @property
    def value_as_type_display(self):
        return self.value_option_string or self.value_display

    @property
    def value_display_detailed(self):
        value = self.value_as_type
        if isinstance(value, int) and not isinstance(value, bool):
            return "%s (0x%X)" % (self.value_as_type_display, value)
        return self.value_as_type_display

    def lock(self):
        self._set_locked(True)

    def unlock(self):
        self._set_locked(False)

    def set_and_lock(self, value):
        """Sets the value (None: the default; text: an option name or a value of the field's type)."""
        if self.is_readonly:
            raise ReadOnlyError("%s is read-only" % self.canonical_name)
        self._set(self._parse(value))
        self._set_locked(True)

    def _parse(self, value):
        data_type = self.definition.data_type
        if value is None:
            return self.definition.default
        if isinstance(value, str):
            option = self.options.value_of(value)
            return option if option is not None else DataType.to_value(value, data_type)
        if data_type in (DataType.unsigned_int, DataType.signed_int):
            return to_int(value)
        if data_type == DataType.bool:
            return bool(value)
        if data_type == DataType.decimal:
            return float(value)
        return value

    def _set_locked(self, locked):
        if self.is_locked != locked:
            self.is_locked = locked
            self.lock_changed(self)

    def _mark_saved(self):
        self._saved = self.value_as_type
        self._refresh()

    def _refresh(self):
        """Raises the change events for what changed since the last call."""
        value = self.value_as_type
        if value != self._last:
            old, self._last = self._last, value
            self._changed("value", old, value)
        dirty = self.is_dirty
        if dirty != self._last_dirty:
            self._last_dirty = dirty
            self._changed("is_dirty", not dirty, dirty)

    def _changed(self, name, old, new):
        self.property_changed(self, (name, old, new))
        self._device.datafields.value_changed(self, (name, old, new))


class BitSetLive(DataFieldLive):
    def __init__(self, device, definition):
        super().__init__(device, definition)
        self._active = True
        self.is_active_changed = Event()

    @property
    def value_as_type(self):
        d = self.definition
        return (self._device.read_register_vm(d.register) >> d.lsb) & ((1 << d.width) - 1)

    def _set(self, value):
        d = self.definition
        value = to_int(value)
        if value < 0 or value >> d.width:
            raise ValueError("%d does not fit in %s (%d bits)" % (value, self.canonical_name, d.width))
        mask = ((1 << d.width) - 1) << d.lsb
        register_value = self._device.read_register_vm(d.register)
        self._device.write_register_vm(d.register, (register_value & ~mask) | (value << d.lsb))

    @property
    def is_active(self):
        return self._active

    @is_active.setter
    def is_active(self, active):
        if self._active != bool(active):
            self._active = bool(active)
            self.is_active_changed(self, self._active)


class MetadataLive(DataFieldLive):
    is_active = True

    @property
    def value_as_type(self):
        return self.definition.get(self._device)

    def _set(self, value):
        self.definition.set(self._device, value)


class DataFieldLiveMap:
    """The fields of a device by canonical name (display names are found too); iterating gives the names."""

    def __init__(self, fields):
        self._fields = {f.canonical_name: f for f in fields}
        self.value_changed = Event()

    def __iter__(self):
        return iter(list(self._fields))

    def __len__(self):
        return len(self._fields)

    def values(self):
        return list(self._fields.values())

    def find(self, name):
        name = str(name).lower()
        return next((f for f in self._fields.values()
                     if name in (f.canonical_name.lower(), f.display_name.lower())), None)

    def __contains__(self, name):
        return self.find(name) is not None

    def __getitem__(self, name):
        field = self.find(name)
        if field is None:
            raise KeyError(name)
        return field
