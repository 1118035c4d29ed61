"""Stand-in for ixtenor.registermap: a product's registers and where its bit fields sit."""

import fnmatch


class Register:
    def __init__(self, canonical_name, offset, length=1, bytes_per_register=1, endianness="little",
                 readonly=False):
        self.canonical_name = canonical_name
        self.offset = offset
        self.length = length
        self.bytes_per_register = bytes_per_register
        self.size = 8 * bytes_per_register * length
        self.endianness = endianness
        self.readonly = readonly
        self.bitsets = []


class RegisterMap:
    def __init__(self, registers, bytes_per_register=1, little_endian=True):
        self.registers = list(registers)
        self.bytes_per_register = bytes_per_register
        self.little_endian = little_endian
        # {memory name (None: the only one): {offset: [bit fields of the register at that offset]}}
        lookup = {}
        for register in self.registers:
            for offset in range(register.offset, register.offset + register.length):
                lookup.setdefault(offset, []).extend(register.bitsets)
        self._offset_lookup = {None: lookup}

    @property
    def size(self):
        return max(r.offset + r.length for r in self.registers)

    def names(self):
        for register in self.registers:
            yield register.canonical_name
            for bitset in register.bitsets:
                yield bitset.name

    def match(self, term):
        """Names of registers and bit fields matching a glob pattern, or containing the term."""
        term = term.lower()
        pattern = term if any(c in term for c in "*?[") else "*" + term + "*"
        return [n for n in self.names() if fnmatch.fnmatchcase(n.lower(), pattern)]

    def find_register(self, name):
        for register in self.registers:
            if register.canonical_name.lower() == str(name).lower():
                return register
        return None

    def find_register_at(self, offset):
        return next((r for r in self.registers if r.offset <= offset < r.offset + r.length), None)
