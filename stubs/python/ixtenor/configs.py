"""Stand-in for ixtenor's configs: named snapshots of a device's virtual memory."""

from ixtenor import Event

ADD, REMOVE = 0, 1  # RICBox's CollectionChangedAction


class Config:
    def __init__(self, id, name, values):
        self.id = id
        self._name = name
        self.values = values
        self.name_changed = Event()

    @property
    def name(self):
        return self._name

    @name.setter
    def name(self, name):
        if name != self._name:
            self._name = name
            self.name_changed(self)


class Configs:
    def __init__(self, device):
        self._device = device
        self._configs = []
        self.current = None
        self.collection_changed = Event()
        self.reset()

    def reset(self):
        """One config holding the current values."""
        self._configs.clear()
        self._next_id = 1
        self.current = self.create_config()

    def find(self, id):
        return next((c for c in self._configs if c.id == str(id)), None)

    def _values(self):
        return self._device.virtual_memory.read(len(self._device.virtual_memory))

    def create_config(self):
        """A new config holding the current values (the current config stays current); collection_changed is
        raised before it returns."""
        config = Config(str(self._next_id), "Config %d" % self._next_id, self._values())
        self._next_id += 1
        self._configs.append(config)
        self.collection_changed(self, (ADD, None, config))
        return config

    def select(self, id):
        """Makes a config current: the one current so far keeps the current values, and the config's own values are
        written to the virtual memory."""
        config = self.find(id)
        if config is None:
            raise KeyError("no config %s" % id)
        if self.current is not None:
            self.current.values = self._values()
        self.current = config
        self._device.virtual_memory.write(config.values, "config")

    def delete(self, id):
        config = self.find(id)
        if config is None:
            raise KeyError("no config %s" % id)
        self._configs.remove(config)
        if self.current is config:
            self.current = self._configs[-1] if self._configs else None
        self.collection_changed(self, (REMOVE, config, None))
