"""Stand-in for ixtenor.io.prober: finds the devices attached to the (emulated) adapters."""

from ixtenor.io import emulator, settings_field

I2C = 2  # RICBox's Protocol.I2C


class AttachedDevice:
    def __init__(self, adapter_name, adapter_resource, adapter_resource_name, protocol, product, display):
        self.adapter_name = adapter_name
        self.adapter_resource = adapter_resource
        self.adapter_resource_name = adapter_resource_name
        self.protocol = protocol
        self.product = product
        self.display = display


class AttachedI2cDevice(AttachedDevice):
    def __init__(self, address, **kwargs):
        super().__init__(**kwargs)
        self.address = address


def probe(product):
    """The emulated chips of this product on the emulator's bus."""
    return [AttachedI2cDevice(address, adapter_name="Emulator", adapter_resource=resource,
                              adapter_resource_name="Emulator (%s)" % resource, protocol=I2C, product=product,
                              display="%s at 0x%02X on %s" % (product, address, resource))
            for (resource, address), chip in emulator.BOARDS.items() if chip.product == product]


def connection_settings_from_found_device(attached_device, device):
    """Settings that connect to an attached device (as found by probe)."""
    if settings_field(attached_device, "adapter_name") != "Emulator":
        return None
    return {"adapter": "Emulator", "protocol": I2C, "resource": settings_field(attached_device, "adapter_resource"),
            "adapter_settings": {}, "protocol_settings": {"address": settings_field(attached_device, "address")}}
