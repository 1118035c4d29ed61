"""Stand-in for ixtenor's adapter connections: an emulated chip on an emulated bus, its registers held in
memory. A chip stays on the bus, keeping its registers, once something has connected to it."""

# (bus resource, address) -> EmulatedChip
BOARDS = {}


class EmulatedChip:
    def __init__(self, product, reset_values, readonly=(), behaviour=None):
        self.product = product
        self.memory = list(reset_values)
        self._readonly = set(readonly)
        self._behaviour = behaviour

    def read(self, offset, length):
        if offset < 0 or offset + length > len(self.memory):
            raise IOError("read outside the chip's registers (offset %d, length %d)" % (offset, length))
        if self._behaviour:
            self._behaviour(self.memory)
        return self.memory[offset:offset + length]

    def write(self, offset, values):
        if offset < 0 or offset + len(values) > len(self.memory):
            raise IOError("write outside the chip's registers (offset %d)" % offset)
        for i, value in enumerate(values):
            if offset + i not in self._readonly:
                self.memory[offset + i] = value


class EmulatorConnection:
    adapter_name = "Emulator"

    def __init__(self, chip, resource, address):
        self.chip = chip
        self.resource = resource
        self.address = address

    def read(self, offset, length):
        return self.chip.read(offset, length)

    def write(self, offset, values):
        self.chip.write(offset, list(values))

    def close(self):
        self.chip = None


def connect(resource, address, make_chip):
    """A connection to the chip at that address, putting a new one (from make_chip()) there if there is none."""
    chip = BOARDS.get((resource, address))
    if chip is None:
        chip = BOARDS[(resource, address)] = make_chip()
    return EmulatorConnection(chip, resource, address)
