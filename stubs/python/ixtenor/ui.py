"""Stand-in for ixtenor's UI mediator: the driver asks the application to show, hide, enable, disable or relabel
its elements, and offers functions the application can invoke."""

from ixtenor import Event

HIDE, SHOW, DISABLE, ENABLE, TEXT, TOOLTIP = range(1, 7)  # RICBox's UiMediator.RequestKind


class UiState:
    def __init__(self, name):
        self.name = name
        self.is_visible = None
        self.is_enabled = None
        self.text = None
        self.tooltip = None


class UiMediator:
    def __init__(self):
        self.request = Event()
        self._states = {}
        self._functions = {}

    def add_function(self, name, function):
        self._functions[name] = function

    def send(self, kind, name, value="", device_id=None):
        """Records the element's new state and raises request(kind, name, value, device_id) if it changed."""
        state = self._states.setdefault(name, UiState(name))
        attribute, new = {HIDE: ("is_visible", False), SHOW: ("is_visible", True), DISABLE: ("is_enabled", False),
                          ENABLE: ("is_enabled", True), TEXT: ("text", value), TOOLTIP: ("tooltip", value)}[kind]
        if getattr(state, attribute) != new:
            setattr(state, attribute, new)
            self.request(kind, name, value, device_id)

    def get_state(self, name):
        return self._states.get(name) or UiState(name)

    def invoke_function(self, name):
        if name not in self._functions:
            raise KeyError("no UI function %s" % name)
        self._functions[name]()
