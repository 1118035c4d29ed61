"""Stand-in for ixtenor.cli: the command line of a product."""

import fnmatch
import shlex

from ixtenor.datafields import BitSetLive
from ixtenor.io.register_programmer import copy_register_to_virtual

# Commands: match [TERM...] [--locked] [--nonreset] [--nonzero] [--notsaved], read FIELD, write FIELD VALUE.


class CliInterpreter:
    def __init__(self, product):
        self._product = product
        self._device = product.device

    def interpret(self, text):
        try:
            words = shlex.split(text)
            if not words:
                return ""
            command = getattr(self, "_" + words[0].lower(), None)
            if command is None:
                return "unknown command %s" % words[0]
            return command(words[1:])
        except Exception as e:
            return "error: %s" % e

    def _match(self, args):
        """A table, NAME and VALUE, of the fields matching every term and flag; empty when none does."""
        flags = {a for a in args if a.startswith("--")}
        terms = [a.lower() for a in args if not a.startswith("--")]
        tests = {"--locked": lambda f: f.is_locked, "--notsaved": lambda f: f.is_dirty,
                 "--nonzero": lambda f: bool(f.value_as_type),
                 "--nonreset": lambda f: f.value_as_type != f.definition.default}
        unknown = flags - set(tests)
        if unknown:
            return "error: unknown option %s" % unknown.pop()
        fields = [f for f in self._device.datafields.values()
                  if all(fnmatch.fnmatchcase(f.canonical_name.lower(), t if any(c in t for c in "*?[") else "*%s*" % t)
                         for t in terms)
                  and all(tests[flag](f) for flag in flags)]
        if not fields:
            return ""
        width = max(len(f.canonical_name) for f in fields)
        rows = ["%-*s  %s" % (width, f.canonical_name, f.value_as_type_display) for f in fields]
        return "\n".join(["%-*s  VALUE" % (width, "NAME"), "-" * (width + 7)] + rows)

    def _read(self, args):
        (name,) = args
        field = self._device.datafields[name]
        if self._device.is_connected and isinstance(field, BitSetLive):
            copy_register_to_virtual(field.definition.register, self._device)
        return field.value_as_type_display

    def _write(self, args):
        name, value = args[0], " ".join(args[1:])
        field = self._device.datafields[name]
        field.set_and_lock(value)
        if self._device.is_connected and isinstance(field, BitSetLive):
            register = field.definition.register
            self._device.programmer.write(value=self._device.read_register_vm(register), target=register)
        return field.value_as_type_display
