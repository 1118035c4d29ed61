"""Stand-in for ixtenor.logging: hands the framework's log records to the application."""

import logging
import traceback

from ixtenor import Event


class Record:
    def __init__(self, record):
        self.name = record.name
        self.msg = record.getMessage()
        self.level_name = record.levelname
        exc = record.exc_info[1] if record.exc_info else None
        self.exception_type = type(exc).__name__ if exc else ""
        self.exception_args = str(exc.args) if exc else ""
        self.stack_trace = "".join(traceback.format_exception(*record.exc_info)) if exc else ""


class AppHandler(logging.Handler):
    def __init__(self):
        super().__init__()
        self.new_record = Event()

    def emit(self, record):
        self.new_record(Record(record))


_handler = None


def get_app_handler():
    """The handler of the "ixtenor" logger; new_record(record) is raised for each record."""
    global _handler
    if _handler is None:
        _handler = AppHandler()
        logger = logging.getLogger("ixtenor")
        logger.addHandler(_handler)
        logger.setLevel(logging.DEBUG)
    return _handler
