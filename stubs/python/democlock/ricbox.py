"""Stand-in product driver: the DemoClock DC100 clock generator (an emulated chip), as RICBox creates it."""

from democlock import __version__
from ixtenor import ui
from ixtenor.device import Device
from ixtenor.io.emulator import EmulatedChip
from ixtenor.product import Product
from ixtenor.registermap import Register, RegisterMap
from ixtenor.registermap.datafielddefs import BitSetDefinition, DataType, Frequency, MetadataDefinition
from ixtenor.views import ConfigurationView, Group, SubGroup

PARTS = {"DC100": ("A", "B")}
REFERENCE_HZ = 100e6
MODES = {0: "Off", 1: "Normal", 2: "Low power", 3: "Bypass"}
EXPORT_FORMATS = {0: "TEXT", 1: "AARDVARK"}

CTRL = Register("CTRL", 0x00)
DIV = Register("DIV", 0x01)
STATUS = Register("STATUS", 0x02, readonly=True)
TRIM = Register("TRIM", 0x03, length=2)
BITSETS = [
    BitSetDefinition("output_enable", CTRL, 0, 1, reset=1, functional_area="Output", description="Enables the output"),
    BitSetDefinition("mode", CTRL, 1, 2, reset=1, options=MODES, functional_area="Output", description="Output mode"),
    BitSetDefinition("ctrl_reserved", CTRL, 3, 5, reserved=True),
    BitSetDefinition("divider", DIV, 0, 8, reset=4, minimum=1, maximum=100, functional_area="Clock",
                     description="Divides the 100 MHz reference"),
    BitSetDefinition("pll_locked", STATUS, 0, 1, readonly=True, functional_area="Status", description="PLL lock"),
    BitSetDefinition("trim", TRIM, 0, 12, reset=0x800, minimum=0x400, maximum=0xC00, violation="optimal",
                     functional_area="Clock", description="Reference trim"),
]


def _frequency(device):
    divider = device.datafields["divider"].value_as_type
    return Frequency(REFERENCE_HZ / divider if divider else 0)


def _set_frequency(device, frequency):
    device.datafields["divider"]._set(round(REFERENCE_HZ / frequency.hz))


def _set_export_format(device, value):
    device.export_format = value
    device.update()


METADATA = [
    MetadataDefinition("output_enabled", DataType.bool, lambda d: bool(d.datafields["output_enable"].value_as_type),
                       lambda d, v: d.datafields["output_enable"]._set(int(v)), default=True, functional_area="Output"),
    MetadataDefinition("output_frequency", DataType.frequency, _frequency, _set_frequency, default=Frequency(25e6),
                       minimum=Frequency(1e6), maximum=Frequency(50e6), violation="critical", calculated_property=True,
                       functional_area="Output", description="Output clock frequency"),
    MetadataDefinition("pll_status", DataType.string,
                       lambda d: "Locked" if d.datafields["pll_locked"].value_as_type else "Unlocked",
                       functional_area="Status"),
    MetadataDefinition("current_config", DataType.unsigned_int, lambda d: int(d.configs.current.id),
                       lambda d, v: d.configs.select(v), functional_area="Configs", description="The current config"),
    MetadataDefinition("export_writeall_format", DataType.unsigned_int, lambda d: getattr(d, "export_format", 0),
                       _set_export_format, default=0, options=EXPORT_FORMATS, functional_area="Export",
                       description="Form of the exported write all"),
]


def chip_behaviour(memory):
    """The PLL locks when the output is on, in Normal or Low power mode, with a divider in 1..100."""
    enabled, mode = memory[CTRL.offset] & 1, (memory[CTRL.offset] >> 1) & 3
    memory[STATUS.offset] = int(bool(enabled and mode in (1, 2) and 1 <= memory[DIV.offset] <= 100))


class DemoClock(Product):
    family = "DemoClock"
    version = __version__
    status_fields = ("pll_locked",)
    references = {"DC100 datasheet": "https://example.com/democlock/DC100.pdf"}
    can_create_addendum = True

    def __init__(self, part_number, hardware_revision):
        register_map = RegisterMap([CTRL, DIV, STATUS, TRIM])
        super().__init__(part_number, hardware_revision,
                         Device(register_map, METADATA, "democlock %s" % __version__))
        self.ui.add_function("restore_defaults", self.restore_defaults)
        self.device.updated += self._device_updated
        self._device_updated()

    def make_chip(self):
        return EmulatedChip(self.part_number, self.device.reset_values(), readonly=[STATUS.offset],
                            behaviour=chip_behaviour)

    def _device_updated(self):
        fields = self.device.datafields
        fields["divider"].is_active = fields["mode"].value_as_type != 3
        self.ui.send(ui.ENABLE if fields["output_enabled"].value_as_type else ui.DISABLE, "output_frequency")
        self.ui.send(ui.TEXT, "frequency_label", fields["output_frequency"].value_display)

    def restore_defaults(self):
        for field in self.device.datafields.values():
            if hasattr(field.definition, "reset") and not field.is_readonly:
                field._set(field.definition.reset)
                field.unlock()

    @property
    def overview(self):
        f = self.device.datafields
        return {"Output": ["Enabled: %s" % f["output_enabled"].value_display,
                           "Mode: %s" % f["mode"].value_as_type_display,
                           "Frequency: %s" % f["output_frequency"].value_display],
                "Status": ["PLL: %s" % f["pll_status"].value_display]}

    def power_estimate_display(self):
        f = self.device.datafields
        mode = f["mode"].value_as_type
        on = f["output_enabled"].value_as_type and mode != 0
        output_mw = 0.05 * f["output_frequency"].value_as_type.hz / 1e6 * (0.5 if mode == 2 else 1) if on else 0
        return "Core: 1.20 mW\nOutput: %.2f mW\nTotal: %.2f mW" % (output_mw, 1.2 + output_mw)

    def export_writeall_using_metadata(self, filename):
        """The write all sequence as I2C writes (register offset, then values) to the connected address, as an
        Aardvark batch XML file when export_writeall_format is AARDVARK, else as text lines."""
        address = (self._connection_settings or {}).get("address", self.default_address)
        writes = [" ".join("%02X" % b for b in [offset] + values) for offset, values in self.device.writeall_sequence()]
        if self.device.datafields["export_writeall_format"].value_as_type_display == "AARDVARK":
            lines = (["<aardvark>"] + ['  <i2c_write addr="0x%02X" count="%d" radix="16">%s</i2c_write>'
                                       % (address, len(w.split()), w) for w in writes] + ["</aardvark>"])
        else:
            lines = ["write 0x%02X %s" % (address, w) for w in writes]
        with open(filename, "w") as file:
            file.write("\n".join(lines) + "\n")

    def create_addendum(self, filename):
        """The datasheet addendum of this configuration: the part, the value of each field and of each register."""
        device = self.device
        lines = ["%s %s rev %s addendum" % (self.family, self.part_number, self.hardware_revision), ""]
        lines += ["%s: %s" % (f.display_name, f.value_as_type_display) for f in device.datafields.values()
                  if not f.definition.reserved]
        lines += [""] + ["%s (0x%02X) = 0x%X" % (r.canonical_name, r.offset, device.read_register_vm(r))
                         for r in device.register_map.registers]
        with open(filename, "w") as file:
            file.write("\n".join(lines) + "\n")

    @property
    def current_configuration_view(self):
        return ConfigurationView(self.part_number, [
            Group("Output", ["output_enabled", "mode", "output_frequency"],
                  subgroups=[SubGroup("Clock divider", ["divider", "trim"])]),
            Group("Status", ["pll_status"])])


def create_product(part_number, hardware_revision, **kwargs):
    """The product RICBox drives (Product.CreateProduct)."""
    if hardware_revision not in PARTS.get(part_number, ()):
        raise ValueError("DemoClock has no part %s revision %s" % (part_number, hardware_revision))
    return DemoClock(part_number, hardware_revision)
