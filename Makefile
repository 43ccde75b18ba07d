# Builds the stand-ins (stubs/), the library, the example and the tests.
# make test: build all, then run the tests under Xvfb.  make run: start the example.
STUBS = stubs/libuser32.so stubs/libimm32.so
export LD_LIBRARY_PATH := $(CURDIR)/stubs:$(LD_LIBRARY_PATH)

all: $(STUBS)
	dotnet build example
	dotnet build tests

stubs/lib%.so: stubs/%.c
	gcc -shared -fPIC -Wall -o $@ $<

test: all
	xvfb-run -a dotnet test tests --no-build

run: all
	mono example/bin/Debug/net48/Example.exe

.PHONY: all test run
