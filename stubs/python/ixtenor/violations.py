"""Stand-in for ixtenor's violations: fields whose value is outside their range."""

import enum

from ixtenor import Event
from ixtenor.registermap.datafielddefs import display


class ViolationTypes(enum.Enum):
    optimal = "optimal"
    specsheet = "specsheet"
    critical = "critical"


class Violation:
    def __init__(self, data_field, message, violation_type):
        self.data_field = data_field
        self.message = message
        self.violation_type = violation_type
        self.is_warning = violation_type == ViolationTypes.optimal

    @property
    def key(self):
        return self.data_field.canonical_name, self.message, self.violation_type


def check(field):
    """The violation of a field whose value is outside [minimum, maximum], or None."""
    d, value = field.definition, field.value_as_type
    if value is None or (d.minimum is None and d.maximum is None):
        return None
    if (d.minimum is not None and value < d.minimum) or (d.maximum is not None and d.maximum < value):
        message = "%s is %s, outside %s..%s" % (field.display_name, display(value), display(d.minimum),
                                                display(d.maximum))
        return Violation(field, message, ViolationTypes[d.violation])
    return None


class ViolationCollector:
    def __init__(self):
        self._violations = []
        self.collection_changed = Event()

    def __iter__(self):
        return iter(list(self._violations))

    def __len__(self):
        return len(self._violations)

    def update(self, violations):
        """Replaces the violations and raises collection_changed(added, removed) when they differ."""
        old = {v.key: v for v in self._violations}
        new = {v.key: v for v in violations}
        added = [v for k, v in new.items() if k not in old]
        removed = [v for k, v in old.items() if k not in new]
        self._violations = [old.get(k, v) for k, v in new.items()]
        if added or removed:
            self.collection_changed(added, removed)
